using UnityEngine;

//////////////////////////////////////////////////////////////////////
// Optional attachment an actor carries on its attachment locator
//////////////////////////////////////////////////////////////////////
public class AttachmentTile : MonoBehaviour
{
    public void Show(bool bShow)
    {
        gameObject.SetActive(bShow);
    }
}
