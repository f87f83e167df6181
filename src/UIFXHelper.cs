/*
 * Static helpers that each queue at most one tween on the given VisualFXManager for a GameObject,
 * with the fixed crono type. Every helper does nothing when _time is zero or negative, and then
 * leaves the object untouched, including any pre-positioning. The appear variants usually first
 * place the object at the start state, such as off-screen, rotated, transparent or shifted, and
 * then animate back to where it was. Screen-relative moves use Screen.width and Screen.height
 * directly, while applyMoveTo converts from UIManager.REFERENCE_RESOLUTION.
 */
#region HEADERS


using UnityEngine;
using UnityEngine.UI;
#endregion

/////////////////////////////////////////////////////////////////////////
/////////////////////////// UIFXHELPER //////////////////////////////////
/////////////////////////////////////////////////////////////////////////
public class UIFXHelper
{
    #region API METHODS
    /// <summary>
    /// Because size is always (1, 1), the offset equals (_x, _y) in world units; both zero adds
    /// nothing. _loop is passed to both loop flags of the manager.
    /// </summary>
    public static void applyMovementOffset(ref VisualFXManager _fxs, GameObject _go, float _time, IEaseFunction.eType _ease, float _delay, float _x, float _y, bool _loop)
    {
        if (_time > 0.0f)
        {
            if (_x != 0.0f || _y != 0.0f)
            {
                Vector2 size = Vector2.one;
                Vector3 offset = new Vector3(size.x * _x, size.y * _y, 0.0f);
                _fxs.addMovementOffset(_go, _time, _delay, _ease, _loop, _loop, offset, ICrono.eType.E_FIXED);
            }
        }
    }

    /// <summary>
    /// The UV shift (_x, _y) is always added with both loop flags true, so only a zero shift or a
    /// non-positive time skips it.
    /// </summary>
    public static void applyUV(ref VisualFXManager _fxs, GameObject _go, float _time, IEaseFunction.eType _ease, float _delay, float _x, float _y)
    {
        if (_time > 0.0f)
        {
            if (_x != 0.0f || _y != 0.0f)
            {
                _fxs.addUVs(_go, _time, _delay, _ease, true, true, new Vector2(_x, _y), ICrono.eType.E_FIXED);
            }
        }
    }

    /// <summary>
    /// _x and _y are fractions of the screen: _x = 0.5 on a 1920-wide screen gives 960 pixels.
    /// Appear and disappear both use the minus side, so the object enters from and leaves toward
    /// the same direction.
    /// </summary>
    public static void applyMove(ref VisualFXManager _fxs, GameObject _go, bool _appear, float _time, IEaseFunction.eType _ease, float _delay, float _x, float _y)
    {
        if (_time > 0.0f)
        {
            if (_x != 0.0f || _y != 0.0f)
            {
                Vector3 offset = new Vector3(Screen.width * _x, Screen.height * _y, 0.0f);

                if (_appear)
                {
                    // Shifting before reading the position makes the tween run from pos - offset
                    // back to the original pos.
                    _go.transform.position -= offset;
                    _fxs.addMovement(_go, _time, _delay, _ease, false, false, _go.transform.position, _go.transform.position + offset, false, ICrono.eType.E_FIXED);
                }
                else
                {
                    _fxs.addMovement(_go, _time, _delay, _ease, false, false, _go.transform.position, _go.transform.position - offset, false, ICrono.eType.E_FIXED);
                }
            }
        }
    }

    /// <summary>
    /// Despite the name offset, the result is an absolute world target. _to is scaled from the
    /// reference resolution to the screen: _to.x = 540 with a reference width of 1080 on a
    /// 2160-pixel screen gives 1080.
    /// </summary>
    public static void applyMoveTo(ref VisualFXManager _fxs, GameObject _go, float _time, IEaseFunction.eType _ease, float _delay, Vector2 _to)
    {
        if (_time > 0.0f)
        {
            Vector3 offset = new Vector3(_to.x * Screen.width / UIManager.REFERENCE_RESOLUTION.x, _to.y * Screen.height / UIManager.REFERENCE_RESOLUTION.y, 0.0f);
            _fxs.addMovement(_go, _time, _delay, _ease, false, false, _go.transform.position, offset, false, ICrono.eType.E_FIXED);
        }
    }

    /// <summary>
    /// Multiplies _to by the product of every ancestor's localScale.y. With a parent at 0.5 and a
    /// grandparent at 2, the product is 1 and _to is used unchanged; with only a parent at 0.5, a
    /// _to of 100 becomes 50. X is kept, the Z target is 0, and _local chooses between local and
    /// world position for both ends.
    /// </summary>
    public static void applyMoveToY(ref VisualFXManager _fxs, GameObject _go, float _time, IEaseFunction.eType _ease, float _delay, float _to, bool _local)
    {
        if (_time > 0.0f)
        {
            Transform tp = _go.transform.parent;
            float accum = 1.0f;
            while (tp != null)
            {
                accum *= tp.localScale.y;
                tp = tp.parent;
            }

            float tmpTo = accum * _to;
            Vector3 offset = new Vector3(_local ? _go.transform.localPosition.x : _go.transform.position.x, tmpTo, 0.0f);
            _fxs.addMovement(_go, _time, _delay, _ease, false, false, _local ? _go.transform.localPosition : _go.transform.position, offset, _local, ICrono.eType.E_FIXED);
        }
    }

    /// <summary>
    /// Mirrors applyMoveToY on the X axis: _to is multiplied by every ancestor's localScale.x, and
    /// the current Y is kept.
    /// </summary>
    public static void applyMoveToX(ref VisualFXManager _fxs, GameObject _go, float _time, IEaseFunction.eType _ease, float _delay, float _to, bool _local)
    {
        if (_time > 0.0f)
        {
            Transform tp = _go.transform.parent;
            float accum = 1.0f;
            while (tp != null)
            {
                accum *= tp.localScale.x;
                tp = tp.parent;
            }

            float tmpTo = accum * _to;
            Vector3 offset = new Vector3(tmpTo, _local ? _go.transform.localPosition.y : _go.transform.position.y, 0.0f);
            _fxs.addMovement(_go, _time, _delay, _ease, false, false, _local ? _go.transform.localPosition : _go.transform.position, offset, _local, ICrono.eType.E_FIXED);
        }
    }

    /// <summary>
    /// Only the Z target is set; X and Y head to 0 from the current local angles. _loop is passed
    /// to both loop flags.
    /// </summary>
    public static void applyRotateTo(ref VisualFXManager _fxs, GameObject _go, float _time, IEaseFunction.eType _ease, float _delay, float _to, bool _loop = false)
    {
        if (_time > 0.0f)
        {
            Vector3 rot = new Vector3(0.0f, 0.0f, _to);
            _fxs.addRotation(_go, _time, _delay, _ease, _loop, _loop, _go.transform.localEulerAngles, rot, false, ICrono.eType.E_FIXED);
        }
    }

    /// <summary>
    /// Makes sure a CanvasGroup exists before any alpha is written. Appear sets alpha to 0 right
    /// away, so the object is hidden during the delay. Disappear forces 1 and then reads that 1
    /// back as the start.
    /// </summary>
    public static void applyFade(ref VisualFXManager _fxs, GameObject _go, bool _appear, float _time, IEaseFunction.eType _ease, float _delay)
    {
        if (_time > 0.0f)
        {
            if (_go.GetComponent<CanvasGroup>() == null)
            {
                _go.AddComponent<CanvasGroup>();
            }

            if (_appear)
            {
                _go.GetComponent<CanvasGroup>().alpha = 0.0f;
                _fxs.addAlpha(_go, _time, _delay, _ease, false, false, 0.0f, 1.0f, ICrono.eType.E_FIXED);
            }
            else
            {
                _go.GetComponent<CanvasGroup>().alpha = 1.0f;
                _fxs.addAlpha(_go, _time, _delay, _ease, false, false, _go.GetComponent<CanvasGroup>().alpha, 0.0f, ICrono.eType.E_FIXED);
            }
        }
    }

    /// <summary>
    /// Tweens from an explicit source alpha to _alphaDst, adding a CanvasGroup first if needed.
    /// </summary>
    public static void applyAlpha(ref VisualFXManager _fxs, GameObject _go, float _alphaSrc, float _alphaDst, float _time, IEaseFunction.eType _ease, float _delay, bool _loop)
    {
        if (_time > 0.0f)
        {
            if (_go.GetComponent<CanvasGroup>() == null)
            {
                _go.AddComponent<CanvasGroup>();
            }

            _fxs.addAlpha(_go, _time, _delay, _ease, _loop, _loop, _alphaSrc, _alphaDst, ICrono.eType.E_FIXED);
        }
    }

    /// <summary>
    /// Overload without a source: only the destination alpha goes to the manager, so the manager
    /// picks the start.
    /// </summary>
    public static void applyAlpha(ref VisualFXManager _fxs, GameObject _go, float _alphaDst, float _time, IEaseFunction.eType _ease, float _delay, bool _loop)
    {
        if (_time > 0.0f)
        {
            if (_go.GetComponent<CanvasGroup>() == null)
            {
                _go.AddComponent<CanvasGroup>();
            }

            _fxs.addAlpha(_go, _time, _delay, _ease, _loop, _loop, _alphaDst, ICrono.eType.E_FIXED);
        }
    }

    /// <summary>
    /// Always tweens between the zero and unit vectors, ignoring the object's current scale.
    /// </summary>
    public static void applyScale(ref VisualFXManager _fxs, GameObject _go, bool _appear, float _time, IEaseFunction.eType _ease, float _delay)
    {
        if (_time > 0.0f)
        {
            if (_appear)
            {
                _fxs.addScale(_go, _time, _delay, _ease, false, false, Vector3.zero, Vector3.one, ICrono.eType.E_FIXED);
            }
            else
            {
                _fxs.addScale(_go, _time, _delay, _ease, false, false, Vector3.one, Vector3.zero, ICrono.eType.E_FIXED);
            }
        }
    }

    /// <summary>
    /// Like applyScale but with caller-chosen end scales and looping; _loop sets both loop flags.
    /// </summary>
    public static void applyScaleTo(ref VisualFXManager _fxs, GameObject _go, Vector3 _scaleFrom, Vector3 _scaleTo, float _time, IEaseFunction.eType _ease, float _delay, bool _loop)
    {
        if (_time > 0.0f)
        {
            _fxs.addScale(_go, _time, _delay, _ease, _loop, _loop, _scaleFrom, _scaleTo, ICrono.eType.E_FIXED);
        }
    }

    /// <summary>
    /// Offset is one full screen width. Appear starts the object a screen to the left and slides it
    /// back; disappear slides it a screen to the left.
    /// </summary>
    public static void applyFromLeft(ref VisualFXManager _fxs, GameObject _go, bool _appear, float _time, IEaseFunction.eType _ease, float _delay)
    {
        if (_time > 0.0f)
        {
            Vector3 offset = new Vector3(Screen.width, 0.0f, 0.0f);
            if (_appear)
            {
                _go.transform.position -= offset;
                _fxs.addMovement(_go, _time, _delay, _ease, false, false, _go.transform.position, _go.transform.position + offset, false, ICrono.eType.E_FIXED);

            }
            else
            {
                _fxs.addMovement(_go, _time, _delay, _ease, false, false, _go.transform.position, _go.transform.position - offset, false, ICrono.eType.E_FIXED);
            }
        }
    }

    /// <summary>
    /// Appear starts one screen width to the right and slides back; disappear exits to the right.
    /// </summary>
    public static void applyFromRight(ref VisualFXManager _fxs, GameObject _go, bool _appear, float _time, IEaseFunction.eType _ease, float _delay)
    {
        if (_time > 0.0f)
        {
            Vector3 offset = new Vector3(Screen.width, 0.0f, 0.0f);
            if (_appear)
            {
                _go.transform.position += offset;
                _fxs.addMovement(_go, _time, _delay, _ease, false, false, _go.transform.position, _go.transform.position - offset, false, ICrono.eType.E_FIXED);

            }
            else
            {
                _fxs.addMovement(_go, _time, _delay, _ease, false, false, _go.transform.position, _go.transform.position + offset, false, ICrono.eType.E_FIXED);
            }
        }
    }

    /// <summary>
    /// Appear starts one screen height higher in Y and moves down into place; disappear moves up by
    /// the same amount.
    /// </summary>
    public static void applyFromTop(ref VisualFXManager _fxs, GameObject _go, bool _appear, float _time, IEaseFunction.eType _ease, float _delay)
    {
        if (_time > 0.0f)
        {
            Vector3 offset = new Vector3(0.0f, Screen.height, 0.0f);
            if (_appear)
            {
                _go.transform.position += offset;
                _fxs.addMovement(_go, _time, _delay, _ease, false, false, _go.transform.position, _go.transform.position - offset, false, ICrono.eType.E_FIXED);
            }
            else
            {
                _fxs.addMovement(_go, _time, _delay, _ease, false, false, _go.transform.position, _go.transform.position + offset, false, ICrono.eType.E_FIXED);
            }
        }
    }

    /// <summary>
    /// Appear starts one screen height lower in Y and moves up; disappear moves down.
    /// </summary>
    public static void applyFromBottom(ref VisualFXManager _fxs, GameObject _go, bool _appear, float _time, IEaseFunction.eType _ease, float _delay)
    {
        if (_time > 0.0f)
        {
            Vector3 offset = new Vector3(0.0f, Screen.height, 0.0f);
            if (_appear)
            {
                _go.transform.position -= offset;
                _fxs.addMovement(_go, _time, _delay, _ease, false, false, _go.transform.position, _go.transform.position + offset, false, ICrono.eType.E_FIXED);
            }
            else
            {
                _fxs.addMovement(_go, _time, _delay, _ease, false, false, _go.transform.position, _go.transform.position - offset, false, ICrono.eType.E_FIXED);
            }
        }
    }

    /// <summary>
    /// Appear snaps X to 90 degrees and then turns by 3 × 90 more; the start is whatever
    /// localEulerAngles reads back after the assignment. Disappear turns back by 270 degrees from
    /// the current angles.
    /// </summary>
    public static void applyRotatePlusX(ref VisualFXManager _fxs, GameObject _go, bool _appear, float _time, IEaseFunction.eType _ease, float _delay)
    {
        if (_time > 0.0f)
        {
            Vector3 rot = new Vector3(90.0f, 0.0f, 0.0f);
            if (_appear)
            {
                _go.transform.localEulerAngles = rot;
                _fxs.addRotation(_go, _time, _delay, _ease, false, false, _go.transform.localEulerAngles, _go.transform.localEulerAngles + 3 * rot, false, ICrono.eType.E_FIXED);
            }
            else
            {
                _fxs.addRotation(_go, _time, _delay, _ease, false, false, _go.transform.localEulerAngles, _go.transform.localEulerAngles - 3 * rot, false, ICrono.eType.E_FIXED);
            }
        }
    }

    /// <summary>
    /// Same as applyRotatePlusX with the quarter turn negated, so both the snap and the turn go the
    /// other way around X.
    /// </summary>
    public static void applyRotateMinusX(ref VisualFXManager _fxs, GameObject _go, bool _appear, float _time, IEaseFunction.eType _ease, float _delay)
    {
        if (_time > 0.0f)
        {

            Vector3 rot = new Vector3(-90.0f, 0.0f, 0.0f);
            if (_appear)
            {
                _go.transform.localEulerAngles = rot;
                _fxs.addRotation(_go, _time, _delay, _ease, false, false, _go.transform.localEulerAngles, _go.transform.localEulerAngles + 3 * rot, false, ICrono.eType.E_FIXED);
            }
            else
            {
                _fxs.addRotation(_go, _time, _delay, _ease, false, false, _go.transform.localEulerAngles, _go.transform.localEulerAngles - 3 * rot, false, ICrono.eType.E_FIXED);
            }
        }
    }

    /// <summary>
    /// Y-axis version: snap to 90 degrees on appear, then a 270-degree turn; disappear turns back
    /// by 270 degrees from the current angles.
    /// </summary>
    public static void applyRotatePlusY(ref VisualFXManager _fxs, GameObject _go, bool _appear, float _time, IEaseFunction.eType _ease, float _delay)
    {
        if (_time > 0.0f)
        {
            Vector3 rot = new Vector3(0.0f, 90.0f, 0.0f);
            if (_appear)
            {
                _go.transform.localEulerAngles = rot;
                _fxs.addRotation(_go, _time, _delay, _ease, false, false, _go.transform.localEulerAngles, _go.transform.localEulerAngles + 3 * rot, false, ICrono.eType.E_FIXED);
            }
            else
            {
                _fxs.addRotation(_go, _time, _delay, _ease, false, false, _go.transform.localEulerAngles, _go.transform.localEulerAngles - 3 * rot, false, ICrono.eType.E_FIXED);
            }
        }
    }

    /// <summary>
    /// Y-axis version with a negative quarter turn for both the snap and the sweep.
    /// </summary>
    public static void applyRotateMinusY(ref VisualFXManager _fxs, GameObject _go, bool _appear, float _time, IEaseFunction.eType _ease, float _delay)
    {
        if (_time > 0.0f)
        {
            Vector3 rot = new Vector3(0.0f, -90.0f, 0.0f);
            if (_appear)
            {
                _go.transform.localEulerAngles = rot;
                _fxs.addRotation(_go, _time, _delay, _ease, false, false, _go.transform.localEulerAngles, _go.transform.localEulerAngles + 3 * rot, false, ICrono.eType.E_FIXED);
            }
            else
            {
                _fxs.addRotation(_go, _time, _delay, _ease, false, false, _go.transform.localEulerAngles, _go.transform.localEulerAngles - 3 * rot, false, ICrono.eType.E_FIXED);
            }
        }
    }

    /// <summary>
    /// Makes one full 360-degree Z turn starting from the current angles, with no snap; appear and
    /// disappear only differ in direction.
    /// </summary>
    public static void applyRotatePlusZ(ref VisualFXManager _fxs, GameObject _go, bool _appear, float _time, IEaseFunction.eType _ease, float _delay)
    {
        if (_time > 0.0f)
        {
            Vector3 rot = new Vector3(0.0f, 0.0f, 360.0f);
            if (_appear)
            {
                _fxs.addRotation(_go, _time, _delay, _ease, false, false, _go.transform.localEulerAngles, _go.transform.localEulerAngles + rot, false, ICrono.eType.E_FIXED);
            }
            else
            {
                _fxs.addRotation(_go, _time, _delay, _ease, false, false, _go.transform.localEulerAngles, _go.transform.localEulerAngles - rot, false, ICrono.eType.E_FIXED);
            }
        }
    }

    /// <summary>
    /// A full Z turn in the opposite direction to applyRotatePlusZ for each mode.
    /// </summary>
    public static void applyRotateMinusZ(ref VisualFXManager _fxs, GameObject _go, bool _appear, float _time, IEaseFunction.eType _ease, float _delay)
    {
        if (_time > 0.0f)
        {
            Vector3 rot = new Vector3(0.0f, 0.0f, -360.0f);
            if (_appear)
            {
                _fxs.addRotation(_go, _time, _delay, _ease, false, false, _go.transform.localEulerAngles, _go.transform.localEulerAngles + rot, false, ICrono.eType.E_FIXED);
            }
            else
            {
                _fxs.addRotation(_go, _time, _delay, _ease, false, false, _go.transform.localEulerAngles, _go.transform.localEulerAngles - rot, false, ICrono.eType.E_FIXED);
            }
        }
    }
    #endregion
}
