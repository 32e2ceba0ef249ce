using UnityEngine;

//--
//複合テクスチャ
//--
public class MultiTextureMask : MonoBehaviour {
    public Material multiMaterial;	//マテリアル
	public float offsetU;			// Ｕオフセット
	public float offsetV;			// Ｖオフセット
	public bool debugRealTime;		// 実機実行中パラメータ変更して再描画を可能にするフラグ
	private UITexture ut;
	
	// Use this for initialization
	void Start () {
		ut = gameObject.GetComponent<UITexture>();
		if (ut != null && multiMaterial != null) {
			// パラメータ渡し
			multiMaterial.SetFloat("_OffsetU", offsetU);
			multiMaterial.SetFloat("_OffsetV", offsetV);
			// マテリアル渡し、これで更新される
			ut.material = multiMaterial;
		}
	}
	
	// Update is called once per frame
	void Update (){
		if( debugRealTime ) {
			if( multiMaterial != null) {							// パラメータ渡し
				multiMaterial.SetFloat("_OffsetU", offsetU);
				multiMaterial.SetFloat("_OffsetV", offsetV);
			}
			if( ut != null ) {
				// Clearing first forces UITexture to see a change even though the same material is
				// set again.
				ut.material = null;									// マテリアル渡し、これで更新される
				ut.material = multiMaterial;
			}
		}
	}

}
