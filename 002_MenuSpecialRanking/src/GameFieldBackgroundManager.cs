/*
 * Shows the battle background: a back image and a wave background texture, each loaded by name
 * through GameResourceManager and applied in its load callback. SetWaveBg picks the texture for a
 * wave. Unless animation is skipped, it also puts the previously shown texture on an overlay,
 * replays the overlay's tweeners and shows it; the overlay hides itself when the tweener found in
 * Awake finishes. currentTextureName carries the shown name from one SetWaveBg call to the next.
 */
using UnityEngine;
using Gallerex.Sdk.Menu;
using Gallerex.Sdk.Manager;
using Gallerex.Sdk.Util;

public class GameFieldBackgroundManager : GameFieldManager<GameFieldBackgroundManager> {

	private string currentTextureName = string.Empty;

	[SerializeField]
	private UITexture textureBackImage;
	[SerializeField]
	private UITexture textureBg;
	[SerializeField]
	private UITexture textureBgAnim;

	void Awake() {
		// On the 5x8 aspect, widens the enclosing panel's clip width (the z of NGUI's
		// baseClipRegion) to fw plus 15.
		if(RootViewController.aspect5x8) {
			var parent = textureBg.GetComponentInParent<UIPanel>();
			var r = parent.baseClipRegion;
			r.z = RootViewController.fw + 15;
			parent.baseClipRegion = r; 
		}
		textureBgAnim.GetComponent<UITweener>().SetOnFinished(() => {
			textureBgAnim.gameObject.SetActive(false);
		});
	}

	public void SetBackImage() {

		var grm = GameResourceManager.Instance;
		var data = GameSystem.Instance.mapData;
		var info = data.Info;
		grm.LoadTexture(info.BackImageName, delegate {
			textureBackImage.mainTexture = grm.Texture(info.BackImageName);
		});
	}

	public void SetWaveBg(int wave, bool animationSkip = false) {
		var grm = GameResourceManager.Instance;
		var data = GameSystem.Instance.mapData;
		var info = data.Info;

		// Even waves default to bgFileTopA and odd waves to B. A wave set's own bgFileTop wins;
		// otherwise a boss wave uses C. Wave 3 with no override gives B.
		string tex = wave % 2 == 0 ? info.bgFileTopA : info.bgFileTopB;
		var waveSets = GameSystem.Instance.mapData.WaveSets;
		if(wave < waveSets.Count && waveSets[wave] != null) {
			var waveSet = waveSets[wave];
			if(!string.IsNullOrEmpty(waveSet.bgFileTop)) {
				tex = waveSet.bgFileTop;
			} else if(waveSet.type == "boss") {
				tex = info.bgFileTopC;
			}
		}
		if(animationSkip) {
			grm.LoadTexture(tex, delegate {
				textureBg.mainTexture = grm.Texture(tex);
			});
			textureBgAnim.gameObject.SetActive(false);
		} else {
			grm.LoadTexture(tex, delegate {
				textureBg.mainTexture = grm.Texture(tex);
			});
			// Copied into a local so the load callback still uses the old name after
			// currentTextureName is overwritten below.
			var prevTextureName = currentTextureName;
			grm.LoadTexture(prevTextureName, delegate {
				textureBgAnim.mainTexture = grm.Texture(prevTextureName);
			});
			foreach(var t in textureBgAnim.GetComponents<UITweener>()) {
				t.ResetToBeginning();
				t.PlayForward();
			}
			textureBgAnim.gameObject.SetActive(true);
		}

		currentTextureName = tex;
	}
}
