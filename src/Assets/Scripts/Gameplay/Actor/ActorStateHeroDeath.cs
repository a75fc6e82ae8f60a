/*
 * Hero death: entry calls OnDeathBegin and attaches the FX_Brawling effect, update does nothing,
 * and exit calls OnDeathEnd. The base entry and update are not called, so the base timer neither
 * starts nor queues Exit, and leaving this state depends on an event from elsewhere.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
//
// ActorStateHeroDeath
//
////////////////////////////////////////////////////////////////////////////
public class ActorStateHeroDeath : ActorStateDeath
{
    //---------------------------------------------------------------
    public ActorStateHeroDeath()
    {
    }

    //---------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        Actor actor = GetActor();
        actor.OnDeathBegin();

        // The effect is attached to the actor by name.
        GameControl.GameVFX().AttachVFXByName(actor, "FX_Brawling");
    }
    //---------------------------------------------------------------
    public override void OnStateUpdate()
    {
    }

    //---------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
        Actor actor = GetActor();
        actor.OnDeathEnd();
    }
}
