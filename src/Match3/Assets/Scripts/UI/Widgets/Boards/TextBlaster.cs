/*
 * Shows short-lived floating text labels taken from a pool. Each label is placed, scaled and
 * pushed back inside the screen edges. It then drifts upward and fades out, and goes back to the
 * pool when its movement tween completes. Awake builds the pool, so it must run before TextBlast.
 */
using UnityEngine;
using Holoville.HOTween;

public class TextBlaster : MonoBehaviour
{
    [SerializeField]
    private GameObject _blastTextPrefab;

    private ObjectPool<UILabel> _textBlastLabelPool;

    public void TextBlast(
        string text,
        Vector3 position,
        float scale,
        Color startColor,
        float lifetime)
    {
        UILabel label = _textBlastLabelPool.Retrieve();
        // When the pool yields nothing, the text is simply not shown.
        if (label == null)
        {
            return;
        }

        label.gameObject.SetActive(true);
        label.text = text;
        label.color = startColor;
        // The caller's z is discarded and replaced with -150.
        label.transform.localPosition = new Vector3(position.x, position.y, -150.0f);
        // Scale is measured against 40: a scale of 40 gives unit size and 20 gives half size.
        float scaleValue = scale / 40;
        label.transform.localScale = new Vector3(scaleValue, scaleValue, 1);

        if (Camera.current != null)
        {
            Vector3 leftWorld = label.worldCorners[0];
            Vector3 rightWorld = label.worldCorners[3];

            Vector3 leftViewport = Camera.current.WorldToViewportPoint(leftWorld);
            Vector3 rightViewport = Camera.current.WorldToViewportPoint(rightWorld);
            // Keeps the left or right corner at least 2.5% of the viewport width from its edge by
            // shifting the whole label by that corner's offset. Only one side is corrected per
            // call.
            if (leftViewport.x < 0.025f)
            {
                leftViewport.x = 0.025f;
                Vector3 offset = label.transform.position - leftWorld;
                label.transform.position = Camera.current.ViewportToWorldPoint(leftViewport) + offset;
            }
            else if (rightViewport.x > (1.0f - 0.025f))
            {
                rightViewport.x = 1.0f - 0.025f;
                Vector3 offset = label.transform.position - rightWorld;
                label.transform.position = Camera.current.ViewportToWorldPoint(rightViewport) + offset;
            }
        }

        // The label moves 50 local units up from its start over the full lifetime. The completion
        // callback hides the label and releases it back to the pool.
        HOTween.To(label.transform, lifetime, new TweenParms()
           .Prop("localPosition", new Vector3(0, 50, 0), true)
           .Ease(EaseType.Linear)
           .OnComplete(() =>
           {
               label.gameObject.SetActive(false);
               _textBlastLabelPool.Release(label);
           }));

        Color endColor = startColor;
        endColor.a = 0;
        // Longer lifetimes fade only during the last 0.25 s, so a lifetime of 1 fades from 0.75 to
        // 1. Shorter lifetimes fade over the whole span.
        if (lifetime > 0.25f)
        {
            HOTween.To(label, 0.25f, new TweenParms()
                .Prop("color", endColor)
                .Delay(lifetime - 0.25f)
                .Ease(EaseType.Linear));
        }
        else
        {
            HOTween.To(label, lifetime, new TweenParms()
                .Prop("color", endColor)
                .Ease(EaseType.Linear));
        }
    }

    private void Awake()
    {
        // New pooled labels are prefab copies parented under this object, keep the prefab's scale
        // and start inactive.
        _textBlastLabelPool = new ObjectPool<UILabel>(() =>
         {
             GameObject newObject = GameObject.Instantiate(_blastTextPrefab) as GameObject;
             newObject.transform.parent = transform;
             newObject.transform.localScale = _blastTextPrefab.transform.localScale;
             newObject.SetActive(false);
             return newObject.GetComponent<UILabel>();
         },
        10, 0, 10);
    }
}
