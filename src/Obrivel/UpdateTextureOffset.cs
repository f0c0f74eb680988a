/*
 * Scrolls a renderer's main texture offset every physics step on the chosen axes, cycling once
 * every 1/DeltaSpeed seconds from 1 to -1, or from -1 to 1 when Inverse is set.
 */
using UnityEngine;

namespace Obrivel {
	public class UpdateTextureOffset:MonoBehaviour {
		public bool offsetX;
		public bool offsetY;
		public bool Inverse;
		
		public float DeltaSpeed = 1;
		
		private Renderer MyRenderer;
		private Vector2 newOffset;
		private string TextName = "_MainTex";
		void Start() {
			MyRenderer = GetComponent<Renderer>();
			
			newOffset = Vector2.zero;
		}
		
		void FixedUpdate() {
			if(MyRenderer == null){
				return;
			}
			
			float ofst = Time.time * DeltaSpeed;
			// Wrapping into 0..1 restarts the lerp each cycle, e.g. DeltaSpeed 0.5 at time 3 gives
			// 0.5, an offset of 0.
			ofst %= 1;
			if(offsetX){
				if(Inverse){
					newOffset.x = Mathf.Lerp(-1,1,ofst);
				}else{
					newOffset.x = Mathf.Lerp(1,-1,ofst);
				}
			}
			if(offsetY){
				if(Inverse){
					newOffset.y = Mathf.Lerp(-1,1,ofst);
				}else{
					newOffset.y = Mathf.Lerp(1,-1,ofst);
				}
			}
			MyRenderer.material.SetTextureOffset(TextName, newOffset);
		}
	} // UpdateTextureOffset
} // Obrivel
