// Stand-in for NGUI's UITexture: keeps its texture, material and shader; pixel-perfect takes the texture's size.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMat;
	[SerializeField] Shader mShader;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
	public Material material { get { return mMat; } set { mMat = value; } }
	public Shader shader { get { return mShader; } set { mShader = value; } }

	public override void MakePixelPerfect ()
	{
		if (mTexture != null) {
			width = mTexture.width;
			height = mTexture.height;
		}
	}
}
