/*
 * Plays the goddess skill activation effect: Setup loads the evB image for a goddess ID
 * asynchronously, and StartAnimation sets playback speed and Animator flags before firing the show
 * trigger; the Animator is fetched in Start, which must run first.
 */
using UnityEngine;
using Gallerex.Sdk.Util;
using ValraLix;

public class goddess_skill_root : MonoBehaviour
{
	[SerializeField] private UITexture goddessImageUITexture;					// 女神発動演出画像
	[SerializeField] private UILabel turnCountUILabel;							// 発動ターン数表示

	private Animator animator;	// 女神発動演出アニメーター

	// Use this for initialization
	void Start ()
	{
		animator = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Setup( int goddessId )
	{

		string loadTexturePath = string.Format( "evB_{0:D4}", goddessId );
		GameResourceManager resourceManager = UnitySingleton<GameResourceManager>.Instance;
		resourceManager.LoadTexture( loadTexturePath, delegate()
		{
			goddessImageUITexture.mainTexture = UnitySingleton<GameResourceManager>.Instance.Texture( loadTexturePath );
		});
	}

	/// <summary> 女神発動演出開始 </summary>
	public void StartAnimation( int adventCount )
	{
		// Speed rises 0.2 per advent, from 1.0 at 0 to 1.8 at 4; counts of 5 or more, and negative
		// counts, use 2.0.
		switch( adventCount )
		{
		case 0:
			animator.speed = 1.0f;
			break;
		case 1:
			animator.speed = 1.2f;
			break;
		case 2:
			animator.speed = 1.4f;
			break;
		case 3:
			animator.speed = 1.6f;
			break;
		case 4:
			animator.speed = 1.8f;
			break;
		default:
			animator.speed = 2.0f;
			break;
		}

		animator.SetBool( "goddes_adv",	adventCount == 0 ? false : true );
		animator.SetBool( "chain",		false );
		animator.SetTrigger( "show" );

		// The label is set to 3 whatever adventCount is.
		turnCountUILabel.text = "3";
	}
}
