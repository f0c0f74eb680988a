/// <summary>
/// Empty MonoBehaviour whose Start and Update hooks do nothing and hold no state.
/// </summary>
public class MaterialIcon : UnityEngine.MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
