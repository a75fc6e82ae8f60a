using UnityEngine;

public class BoardEffectsHandler : MonoBehaviour, ILbEventListener
{
    
    // Use as a central place to own variables specific to certain zones' effects

    public virtual void OnTileEffectEvent(Tile tile, GameCollectionVFX.TileEffect effect)
    {
    }

    public virtual bool NotifyEvent(LbEventID eventID, LbEventData data = null)
    {
        return(false);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
