/*
 * A tutorial arrow: its child "Image" bobs along the direction the arrow points while the arrow is
 * shown, and the whole arrow fades in and out through its CanvasGroup. It points from right to
 * left (the art's way) unless SetFromLeftToRight turns it round. AttachToObject keeps it beside an
 * object, at an offset, until that object is gone.
 */
using UnityEngine;

public class ArrowScript : MonoBehaviour
{
    private const float FADE_TIME = 0.3f;

    [SerializeField] private float _amplitude = 20f;
    [SerializeField] private float _period = 0.6f;

    private CanvasGroup _group;
    private Transform _image;
    private Vector3 _imageStart;
    private float _direction = -1f;
    private bool _bobbing;
    private float _bobStartTime;

    private GameObject _target;
    private Vector2 _targetOffset;

    public CanvasGroup Group
    {
        get
        {
            if (_group == null)
            {
                _group = GetComponent<CanvasGroup>();
                if (_group == null)
                    _group = gameObject.AddComponent<CanvasGroup>();
            }
            return _group;
        }
    }

    private Transform Image
    {
        get
        {
            if (_image == null)
            {
                _image = transform.Find("Image");
                if (_image != null)
                    _imageStart = _image.localPosition;
            }
            return _image;
        }
    }

    public void ShowArrow()
    {
        gameObject.SetActive(true);
        LeanTween.cancel(gameObject);
        Helpers.FadeInCanvasGroup(gameObject, Group, FADE_TIME, true);
        _bobbing = true;
        _bobStartTime = Time.unscaledTime;
    }

    public void HideArrow(bool destroyOnComplete)
    {
        if (!gameObject.activeInHierarchy)
        {
            HideArrowForce();
            if (destroyOnComplete)
                Destroy(gameObject);
            return;
        }

        LeanTween.cancel(gameObject);
        Helpers.FadeOutCanvasGroup(gameObject, Group, FADE_TIME, true).setOnComplete(() =>
        {
            _bobbing = false;
            if (destroyOnComplete)
                Destroy(gameObject);
        });
    }

    public void HideArrowForce()
    {
        LeanTween.cancel(gameObject);
        Group.alpha = 0f;
        _bobbing = false;
        if (Image != null)
            Image.localPosition = _imageStart;
    }

    public void SetFromLeftToRight()
    {
        SetDirection(1f);
    }

    public void SetFromRightToLeft()
    {
        SetDirection(-1f);
    }

    private void SetDirection(float direction)
    {
        _direction = direction;
        if (Image != null)
        {
            Vector3 scale = Image.localScale;
            scale.x = Mathf.Abs(scale.x) * -direction;
            Image.localScale = scale;
        }
    }

    /// <summary>
    /// Keeps the arrow beside the object: side 1 puts it on the object's right pointing left, -1 on
    /// its left pointing right; the offset (in the arrow parent's units) mirrors with the side.
    /// </summary>
    public void AttachToObject(GameObject target, Vector2 offset, int side)
    {
        _target = target;
        _targetOffset = new Vector2(offset.x * Mathf.Sign(side), offset.y);
        if (side < 0)
            SetFromLeftToRight();
        else
            SetFromRightToLeft();
        FollowTarget();
        ShowArrow();
    }

    private void FollowTarget()
    {
        Vector3 z = transform.localPosition;
        transform.position = _target.transform.position;
        Vector3 local = transform.localPosition;
        transform.localPosition = new Vector3(local.x + _targetOffset.x, local.y + _targetOffset.y, z.z);
    }

    private void LateUpdate()
    {
        if (!ReferenceEquals(_target, null))
        {
            if (_target == null)
            {
                _target = null;
                HideArrow(true);
            }
            else
            {
                FollowTarget();
            }
        }

        if (_bobbing && Image != null)
        {
            float phase = Mathf.Abs(Mathf.Sin((Time.unscaledTime - _bobStartTime) * Mathf.PI / _period));
            Image.localPosition = _imageStart + new Vector3(_direction * _amplitude * phase, 0f, 0f);
        }
    }
}
