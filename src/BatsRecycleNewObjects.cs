/*
 * Acts as a trigger zone that sends spawned objects back to the pool when they enter or stay
 * inside it. The first switch on the object's name decides whether the object may go. The second
 * switch picks the spawn manager that must retry and un-dump the object's bucket, and recycles
 * linked partners along the way. Spawn managers are looked up once by scene path and shared by all
 * instances through static fields.
 */
using UnityEngine;

public class BatsRecycleNewObjects : CBaseComponent, ITriggerListener
{
    static SpawnManager m_SpawnManagerForeground = null;
    static SpawnManager m_SpawnManagerPowerUps = null;
    static SpawnManager m_SpawnManagerBackground = null;


    void Awake()
    {
        TriggerDirect rTriggerComponent = _gameobject.GetComponent<TriggerDirect>();
        // Requires a TriggerDirect on the same object, which forwards its trigger calls to this
        // listener.
        rTriggerComponent.vSetListener(this);
    }

    void OnEnable()
    {
        // Only the background lookup is tested, so all three managers are found together on the
        // first enable.
        if (m_SpawnManagerBackground == null)
        {
            GameObject poSpawnManagerBackgroundGameObject = GameObject.Find("/Root_Gameplay/GameplayAnchor/SpawnManagerBackground");
            m_SpawnManagerBackground = poSpawnManagerBackgroundGameObject ? poSpawnManagerBackgroundGameObject.GetComponent<SpawnManager>() : null;
            GameObject poSpawnManagerForegoundGameObject = GameObject.Find("/Root_Gameplay/GameplayAnchor/SpawnManagerForeground");
            m_SpawnManagerForeground = poSpawnManagerForegoundGameObject ? poSpawnManagerForegoundGameObject.GetComponent<SpawnManager>() : null;
            GameObject poSpawnManagerPowerupsGameObject = GameObject.Find("/Root_Gameplay/GameplayAnchor/SpawnManagerPowerUps");
            m_SpawnManagerPowerUps = poSpawnManagerPowerupsGameObject ? poSpawnManagerPowerupsGameObject.GetComponent<SpawnManager>() : null;
        }
    }

    public void vOnTriggerEnter(TriggerDirect poTrigger, Transform poTransform)
    {
        if(!poTransform)
        {
            return;
        }

        bool bRecycle = false;
        Pig rPig = null;
        Clovis rClovis = null;
        // Matching is by exact object name, so pooled objects must keep these names for the rules
        // to apply.
        switch(poTransform.gameObject.name)
        {
            case "BloodPig":
            case "GarlicPig":
                rPig = poTransform.gameObject.GetComponent<Pig>();
                // A pig goes only while idle or hypnotised and before it has moved. Clovis follows
                // the same pattern with its own states.
                bRecycle = rPig && (rPig.eGetCurrentState() == EStateMachineState.Idle || rPig.eGetCurrentState() == EStateMachineState.Hypnosis) && !rPig.bHasMoved();
                break;

            case "Clovis":
                rClovis = poTransform.gameObject.GetComponent<Clovis>();
                bRecycle = rClovis && (rClovis.eGetCurrentState() == EStateMachineState.IdleBelow || rClovis.eGetCurrentState() == EStateMachineState.Hypnosis) && !rClovis.bGetHasRun();
                break;

            case "LeWurstSuper":

                LeWurst rSuperLeWurst = poTransform.gameObject.GetComponent<LeWurst>();
                // Only a very fresh super LeWurst goes: at 2 frames alive it is recycled, at 3 it
                // is not.
                bRecycle = rSuperLeWurst && rSuperLeWurst.nGetFramesAlive() < 3;
                break;
            case "Cottage_A":
            case "Cottage_B":
            case "Dinolegs":
            case "skulltree":
                // These environment objects are logged but never recycled here, and a sign only
                // gets vRetry.
                ELREBEXDebug.vLogWarning("nospawn zone disabled env object " + poTransform.gameObject.name);
                break;

            case "Sign":
                DistanceSign poDistanceSign = poTransform.gameObject.GetComponent<DistanceSign>();
                if (poDistanceSign)
                {
                    poDistanceSign.vRetry();
                }
                break;

            default:
                // Any other name is recycled, even if the second switch has no spawn manager for
                // it.
                bRecycle = true;
                break;
        }

        if(bRecycle == false)
        {
            return;
        }

        SpawnManager rSpawnManager = null;
        Spudzy rSpudzy = null;
        switch(poTransform.gameObject.name)
        {
            case "BloodPig":
            case "GarlicPig":
                rSpawnManager = LeVamp.bInFrontPlane(poTransform) ? m_SpawnManagerForeground : m_SpawnManagerBackground;
                break;
            case "Clovis":
                rSpawnManager = m_SpawnManagerForeground;

                // A super Clovis takes its Spudzy and its partner Clovis with it, whatever state
                // they are in.
                if (rClovis && rClovis.bIsSuperClovis())
                {
                    rSpudzy = rClovis.poGetSpudzy();
                    if(rSpudzy)
                    {
                        Recycler.vRecycle(rSpudzy.poGetTransform());
                    }

                    Clovis rOtherClovisPartner = rClovis.poGetOtherClovis();
                    if(rOtherClovisPartner)
                    {
                        Recycler.vRecycle(rOtherClovisPartner.poGetTransform());
                    }
                }
                break;
            case "LeWurst":
            case "LeWurstSuper":
            case "LightShaft":
            case "SpudzySuper":
                rSpawnManager = m_SpawnManagerForeground;
                break;
            case "Spudzy":
                rSpawnManager = m_SpawnManagerForeground;
                rSpudzy = poTransform.gameObject.GetComponent<Spudzy>();
                // The super-Clovis Spudzy likewise recycles its Clovis and its partner Spudzy.
                if(rSpudzy && rSpudzy.bIsSuperClovisSpudzy())
                {
                    rClovis = rSpudzy.poGetClovis();
                    if(rClovis)
                    {
                        Recycler.vRecycle(rClovis.poGetTransform());
                    }

                    Spudzy rOtherSpudzyPartner = rSpudzy.poGetOtherSpudzy();
                    if(rOtherSpudzyPartner)
                    {
                        Recycler.vRecycle(rOtherSpudzyPartner.poGetTransform());
                    }
                }
                break;
            case "PowerupBat":
            case "PowerUpCoinMultiplier":
            case "PowerupHypnosis":
            case "PowerupJitterbean":
            case "PowerupSunblock":
                rSpawnManager = m_SpawnManagerPowerUps;
                break;
        }

        if(rSpawnManager != null)
        {
            // Calls vRetry on the manager and vUnDump on the bucket matching this object's name
            // before the object itself is recycled.
            rSpawnManager.vRetry();
            SpawnBucket bucket = rSpawnManager.poGetBucket(poTransform.gameObject.name);
            if (bucket != null) {
                bucket.vUnDump();
            }
        }

        Recycler.vRecycle(poTransform);
    }

    public void vOnTriggerStay(TriggerDirect poTrigger, Transform poTransform)
    {
        // Stay re-runs the full check on each call, so an object that becomes eligible while
        // inside, such as a pig returning to idle, is still recycled.
        vOnTriggerEnter(poTrigger, poTransform);
    }

    public void vOnTriggerExit(TriggerDirect poTrigger, Transform poTransform)
    {
    }

}
