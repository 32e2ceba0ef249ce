/*
 * Sizes and positions a vertical scroll-bar thumb (the fore object) inside its track (the back
 * object) from content Y positions, using widget components on both objects. SetForeObject must
 * run first: it stores both objects and captures their drawing dimensions once, which SetDimension
 * later reads as fixed originals. SetBaseY sets the reference Y that the thumb position is
 * measured from. SetDimension hides both widgets when the content range is short and otherwise
 * shows them, scales the thumb to the visible share and slides it between the track's ends.
 */
using UnityEngine;

public class ScrollBar : MonoBehaviour
{
    GameObject barBack = null;
    GameObject barFore = null;
    /// <summary>
    /// Captured only in SetForeObject, so later resizes of the thumb never alter these reference
    /// values.
    /// </summary>
    Vector4 dimensionB = new Vector4(0, 0, 0, 0);
    Vector4 dimensionF = new Vector4(0, 0, 0, 0);

    float baseY = 0;

    void Awake()
    {
    }
	
    void Start()
    {
    }

    public void SetForeObject(GameObject foreObj, GameObject backObj)
    {
        this.barFore = foreObj;
        this.barBack = backObj;

        UIWidget _uiForeWidget = this.barFore.GetComponent<UIWidget>();
        if(_uiForeWidget != null)
        {
            this.dimensionF = _uiForeWidget.drawingDimensions;
        }
        UIWidget _uiBackWidget = this.barBack.GetComponent<UIWidget>();
        if(_uiBackWidget != null)
        {
            this.dimensionB = _uiBackWidget.drawingDimensions;
        }
    }

    /// <summary>
    /// Returns without change until SetForeObject has stored both objects and each has a widget.
    /// </summary>
    public void SetDimension(float posMinYTotal, float posMinY, float posMaxY)
    {
        if(this.barFore == null || this.barBack == null)
        {
            return;
        }
        UIWidget _uiForeWidget = this.barFore.GetComponent<UIWidget>();
        UIWidget _uiBackWidget = this.barBack.GetComponent<UIWidget>();
        if(_uiForeWidget == null || _uiBackWidget == null)
        {
            return;
        }

        float _barBackHeight = (this.dimensionB.w - this.dimensionB.y) * 0.5f;
        float screenHeight = RootViewController.screenHeight * 0.5f;
        // The track's half-height divided by half the screen height, which is the scale the Y
        // arguments are compared at.
        float _conv_1 =_barBackHeight / screenHeight;

        float _DiffTotal = Mathf.Abs(posMaxY - posMinYTotal);
        float _DiffCurrent = Mathf.Abs(posMaxY - posMinY);
        float _barCalee = 0;
        Color _colF = _uiForeWidget.color;
        Color _colB = _uiBackWidget.color;

        // A total range under 1.5 track units means there is little to scroll, so the bar is made
        // fully transparent and the thumb stays at Y 0.
        if(_DiffTotal < _conv_1 * 1.5f)
        {
            _uiForeWidget.SetDimensions((int)(this.dimensionF.x - this.dimensionF.z), (int)(this.dimensionF.y - this.dimensionF.w));
            _colF.a = 0;
            _colB.a = 0;
        }
        else
        {
            posMaxY = Mathf.Max(baseY, posMaxY);
            
            // With a track unit of 0.5 and a total range of 4, the rate is 0.25, so a 200-high
            // thumb shrinks to 50.
            float _rateRenge = _conv_1 * 2 / _DiffTotal;
            _rateRenge = Mathf.Clamp(_rateRenge, 0, 1);
            float _height = Mathf.Abs(this.dimensionF.y - this.dimensionF.w);
            float _foreHeight = _height * _rateRenge;
            _uiForeWidget.SetDimensions((int)(this.dimensionF.x - this.dimensionF.z), (int)_foreHeight);

            float _relativePos = Mathf.Abs(posMaxY - baseY);
            float _rateCurrentPos = _relativePos / _DiffCurrent;
            float _yPosMax = _height * 0.5f - _foreHeight * 0.5f;
            float _yPosMin = -(_height * 0.5f) + _foreHeight * 0.5f;
            // With height 200 and thumb 50, Y runs from 75 at the top to -75 at the bottom; a rate
            // of 0.5 gives 0, and Mathf.Lerp clamps the rate to 0–1.
            _barCalee = Mathf.Lerp(_yPosMax, _yPosMin, _rateCurrentPos);

            _colF.a = 1;
            _colB.a = 1;
        }

        Vector3 _posF = this.barFore.transform.localPosition;
        this.barFore.transform.localPosition = new Vector3(_posF.x, _barCalee, _posF.z);
        _uiForeWidget.color = _colF;
        _uiBackWidget.color = _colB;
    }

    public void SetBaseY(float y)
    {
        float _posAdjust = 0.06f;
        // Every base Y is shifted up by a fixed 0.06.
        baseY = y + _posAdjust;
    }
}
