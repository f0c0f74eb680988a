using UnityEngine;

public class unitTips {
	public baseTips Info;
	public Sprite IconSprite;

	public void LoadIcon() {
		if (string.IsNullOrEmpty (Info.TipIcon))
			return;

		// The first letter of TipIcon picks the bundle, and other letters load nothing. The sprite
		// arrives asynchronously, so IconSprite can still be null right after this call.
		switch (Info.TipIcon.Substring(0, 1)) {
		case "C":
			ManagerBundle.GameBundle.GetSpriteAsync (Info.TipIcon, E_BundleKind.Icon_Characters, inSprite => {
				if (inSprite != null)
					IconSprite = inSprite;
			});
			break;
		case "W":
			ManagerBundle.GameBundle.GetSpriteAsync (Info.TipIcon, E_BundleKind.Icon_Equips, inSprite => {
				if(inSprite != null)
					IconSprite = inSprite;
			});
			break;
		case "I":
			ManagerBundle.GameBundle.GetSpriteAsync (Info.TipIcon, E_BundleKind.Icon_Items, inSprite => {
				if(inSprite != null)
					IconSprite = inSprite;
			});
			break;
		case "M":
			ManagerBundle.GameBundle.GetSpriteAsync (Info.TipIcon, E_BundleKind.Icon_Materials, inSprite => {
				if(inSprite != null)
					IconSprite = inSprite;
			});
			break;
		}
	}
}
