/*
 * Passes a portrait animation event to the nearest ToolPortraitWidget among its parents. That
 * widget is looked up once in Awake, and events are ignored when none is found.
 */
using UnityEngine;

public class ToolPortraitCallback : MonoBehaviour
{

    protected ToolPortraitWidget mParentWidget;

    public void OnPortraitAnimEvent()
    {
        if (mParentWidget != null)
        {
            mParentWidget.OnSendFinishedTrigger();
        }
    }

    void Awake()
    {
        mParentWidget = LbUtil.GetComponentInParents<ToolPortraitWidget>(this.gameObject);
    }


    void Start()
    {

    }

    void Update()
    {

    }
}
