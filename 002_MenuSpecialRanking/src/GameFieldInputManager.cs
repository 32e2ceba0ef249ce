/*
 * Tracks whether a press began on the playable part of the puzzle grid. Update caches the pointer
 * position every frame; on a primary-button press, UpdateSelf converts it to fractional grid cells
 * using GameFieldParam's offsets and block sizes and raises Touch, and any release clears it.
 */
using UnityEngine;

public class GameFieldInputManager : SingletonMonoBehaviour<GameFieldInputManager>
{
    public bool Touch { get { return m_Touch; } }
    public Vector3 TouchPosition { get { return m_TouchPosition; } }

    bool m_Touch;
    Vector3 m_TouchPosition;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        m_TouchPosition = Input.mousePosition;
	}

    public void Initialize()
    {
    }

    public void OnUpdate()
    {
    }

    public void UpdateSelf()
    {
        GameFieldParam param = SingletonMonoBehaviour<GameFieldParam>.Instance;
        var field = SingletonMonoBehaviour<GameSystem>.Instance.field;

        if (Input.GetMouseButtonDown(0))
        {
            float ty = (m_TouchPosition.y - param.offset_y) / param.bheight;

            // フィールド外は除外
            if( ty >= 0 )
            {
                float tx = (m_TouchPosition.x - param.offset_x) / param.bwidth;

                float bindex_x = tx;
                float bindex_y = ty;
                var valid_bottom_index = SingletonMonoBehaviour<GameSystem>.Instance.field.GetValidBottomIndex();
                // Accepts columns from 0 up to 7 and rows from the field's valid bottom index up
                // to 8; for example, offset_y 100, bheight 90 and y 280 give row 2.0.
                bool valid_index = bindex_x >= 0 && bindex_x < 7 && bindex_y >= valid_bottom_index && bindex_y < 8;
                if ( valid_index )
                {
                    Down();
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            Cancel();
        }
    }

    public void Down()
    {
        m_Touch = true;
    }
    public void Cancel()
    {
        m_Touch = false;
    }
}
