using UnityEngine;

/// <summary>
/// フィールドのパラメータ
/// </summary>
public class GameFieldParam : SingletonMonoBehaviour<GameFieldParam>
{
    /// <summary>
    /// The grid is 7 wide; touch input uses only 8 of the 9 rows.
    /// </summary>
    public const int PUZZLE_GRID_MAX_X = 7;
    public const int PUZZLE_GRID_MAX_Y = 9;
    public const float PUZZLE_GRID_ADJUST_OFS_Y = 152f;

    // GridからWorldの値
    private float _offset_lx    = 5f;   // X軸オフセット
    private float _offset_x = 0;      // X軸オフセット
    private float _offset_ly = 0;      // Y軸オフセット
    private float _offset_y = 0;      // Y軸オフセット
    private float _bwidth = 90f;        // width 値
    private float _bheight = 90f;       // height 値
    private float _grid_width = 90f;    //グリッド width 値
    private float _grid_height = 90f;   //グリッド height 値
    private float _rateW = 0;           // ワールド → スクリーン変換レート差分 幅
    private float _rateH = 0;           // ワールド → スクリーン変換レート差分 高さ

    /// <summary>
    /// ローカル座標オフセットxを取得
    /// </summary>
    public float offset_lx { get { return _offset_lx; } set { _offset_lx = value; } }
    /// <summary>
    /// ローカル座標オフセットxを取得
    /// </summary>
    public float offset_x { get { return _offset_x; } set { _offset_x = value; } }
    /// <summary>
    /// ローカル座標オフセットyを取得
    /// </summary>
    public float offset_ly { get { return _offset_ly; } set { _offset_ly = value; } }
    /// <summary>
    /// ローカル座標オフセットyを取得
    /// </summary>
    public float offset_y { get { return _offset_y; } set { _offset_y = value; } }
    /// <summary>
    /// 幅を取得
    /// </summary>
    public float bwidth { get { return _bwidth; } set { _bwidth = value; } }
    /// <summary>
    /// 高さを取得
    /// </summary>
    public float bheight { get { return _bheight; } set { _bheight = value; } }
    /// <summary>
    /// グリッド幅を取得
    /// </summary>
    public float grid_width { get { return _grid_width; } set { _grid_width = value; } }
    /// <summary>
    /// グリッド高さを取得
    /// </summary>
    public float grid_height { get { return _grid_height; } set { _grid_height = value; } }
    /// <summary>
    /// スクリーン→ワールド変換 幅
    /// </summary>
    public float rateW { get { return _rateW; } set { _rateW = value; } }
    /// <summary>
    /// スクリーン→ワールド変換 高さ
    /// </summary>
    public float rateH { get { return _rateH; } set { _rateH = value; } }
	
	// Update is called once per frame
	void Update ()
    {
	    updateScale();
	}


    /// <summary>
    /// ワールド変換レートを計算して更新する
    /// </summary>
    void updateScale()
    {
        // ワールド->スクリーン時、スクリーンサイズが違うので、補正値を計算
        // 横が長い端末もある
        float sx = (float)Screen.height / (float)RootViewController.screenHeight;

        // Cells are scaled by the screen-height ratio: at a 1136-high layout on a 568-pixel
        // screen, sx is 0.5 and cells become 45 px.
        bwidth = grid_width * sx;
        bheight = grid_height * sx;

        rateH = sx;
        // Width ratio against a 640-wide layout, kept apart from the height-based sx.
        rateW = Screen.width / 640f;

        if(RootViewController.LockAspect2x3)
        {
            // 2:3以外の場合は左にオフセットをずらしてタッチ判定調整
            // スクリーンの比率
            float adjustScreenWidth = Screen.width * (1136f / Screen.height);
            // 2x3 との差分
            float subSize = (adjustScreenWidth - Screen.width) / 2;

            // Centers a 630-wide grid and adds half the extra width a 1136-high layout would have,
            // so touches match the locked 2:3 view.
            offset_x = (((Screen.width - 630) / 2) + subSize) * sx;
        }
        else
        {
            offset_x = offset_lx * sx;
        }
        offset_y = offset_ly * sx;
    }

    /// <summary>
    /// ローカル座標系へのデグリッド（ブロック情報）
    /// </summary>
    public Vector2 getLocalPosition(int GridX, int GridY)
    {
        // Returns the cell center in local space, using the unscaled grid sizes.
        return new Vector2(offset_lx + (GridX * grid_width) + grid_width / 2, offset_ly + (GridY * grid_height) + grid_height / 2);
    }

    public Vector2 getLocalPosition(float GridX, float GridY)
    {
        return new Vector2(offset_lx + (GridX * grid_width) + grid_width / 2, offset_ly + (GridY * grid_height) + grid_height / 2);
    }

    /// <summary>
    /// 位置をスクリーン座標で計算
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public Vector2 getBlockPos(int x, int y)
    {
        // Same cell center in screen pixels, using the scaled sizes and offsets from updateScale.
        return new Vector2(this.offset_x + (x * bwidth) + bwidth / 2, offset_y + (y * bheight) + bheight / 2);
    }
    /// <summary>
    /// スクリーン座標から指定グリッドへのデグリッド（ブロック情報）
    /// </summary>
    /// <param name="GridX"></param>
    /// <param name="GridY"></param>
    /// <returns></returns>
    public Vector3 getGridScreenToWorldPoint(int GridX, int GridY) 
    {
        return SingletonMonoBehaviour<GameSystem>.Instance.field.CamNGUI.ScreenToWorldPoint(getBlockPos(GridX, GridY));
    }
    /// <summary>
    /// 指定座標からタッチ位置の距離を計算
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns>距離.</returns>
    public float getCenterToTouchDist(int x, int y, Vector2 touchPos)
    {
        var center = getBlockPos(x, y);
        return Vector2.Distance(center, touchPos);
    }

    public Vector2 getScreenToBlockPos(Vector2 touchPos)
    {
        float tx = (touchPos.x - offset_x) / bwidth;
        float ty = (touchPos.y - offset_y) / bheight;

        // A cast truncates toward zero, so -0.5 would give cell 0; checking tx < 0 marks it as
        // outside (-1) instead.
        int indexX = (int)tx;
        if(tx < 0 || indexX >= PUZZLE_GRID_MAX_X) indexX = -1;

        int indexY = (int)ty;
        if (ty < 0 || indexY >= PUZZLE_GRID_MAX_Y - 1) indexY = -1;
        
        return new Vector2(indexX, indexY);
    }

    /// <summary>
    /// NGUIのワールド座標系→ワールド座標系への変換
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public Vector3 NguiWP2WP(Vector3 pos)
    {
        // 視点奥行きPos
        Vector3 screenPos = SingletonMonoBehaviour<GameSystem>.Instance.field.CamNGUI.WorldToScreenPoint(pos);
        // z = -4 sets the depth at which the 3D camera places the point.
        Vector3 wpos = SingletonMonoBehaviour<GameSystem>.Instance.field.Cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, -4f));

        return wpos;
    }
}
