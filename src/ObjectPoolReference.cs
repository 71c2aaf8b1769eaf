using System.Collections;
using UnityEngine;
using Tin;
using Tin.Events;
using Mercury;
using UnityEngine.Events;

/// <summary>
/// A behaviour wrapper for a type in the pool. Manages lifetime and references to its home pool, name etc. Exists so we can add extra functionality like particle checking and callbacks, as well as additional references.
/// </summary>
public class ObjectPoolReference : MonoBehaviour
{
  [SerializeField]
  protected MercuryEntity MM_Entity;

  public ObjectMaster.PoolReference Ref;
  public ObjectMaster.ObjectPoolInfo Info;

  IEnumerator DeathRoutine;
  TinEvent SceneChangeEvent;

  /// <summary>
  /// Assign references to indicate the owning pool for this item.
  /// </summary>
  public void Init(ObjectMaster.PoolReference reff, ObjectMaster.ObjectPoolInfo inf)
  {
    Info = inf;

    Ref = reff;
    MM_Entity = new MercuryEntity();
    MM_Entity.MMID = transform.name;
    MM_Entity.Init(this);
  }

  /// <summary>
  /// When created, kill it with level change, and check delays
  /// </summary>
  public void OnCreate()
  {
    // Registered for scene changes, so a live item deactivates or is destroyed, per DeathState,
    // when the level changes; a reused item replaces its earlier registration.
    EventDispatcher.RemoveReceiver(SceneChangeEvent);
    SceneChangeEvent = EventDispatcher.AddEvent(EventFlag.Global.SceneChange, Die);

    // A zero Delay activates at once. Otherwise the wait runs on the singleton's coroutine host,
    // because this object is still inactive and an inactive object cannot start coroutines of its
    // own.
    if (Info.Delay == 0)
      Activate();
    else
      TinSingletonManager.instance.StartCoroutine(CheckDelay());
  }

  void OnDestroy()
  {
    // Removes this item from its owning pool so the pool never keeps a destroyed entry.
    Ref.Pool.Remove(this);
    EventDispatcher.RemoveReceiver(SceneChangeEvent);
  }

  protected void Activate()
  {
    gameObject.SetActive(true);

    // deactivate or just die if this is a disposable.
    if (Info.LifetimeFromParticles)
    {
      DeathRoutine = CheckParticles();
      StartCoroutine(DeathRoutine);
    }
    else if (Info.Lifetime > 0)
    {
      DeathRoutine = CheckLifetime(Info.Lifetime);
      StartCoroutine(DeathRoutine);
    }
  }

  public void StartLifetime(float life = 0)
  {
    // Zero means use the pool's default lifetime.
    if (life == 0) life = Info.Lifetime;

    // Stops any running death routine so only one timer can end this object.
    if (DeathRoutine != null) StopCoroutine(DeathRoutine);

    DeathRoutine = CheckLifetime(life);
    StartCoroutine(DeathRoutine);
  }

  IEnumerator CheckDelay()
  {
    float dl = Info.Delay;
    while ((dl -= Time.deltaTime) > 0)
      yield return null;

    Activate();
  }

  IEnumerator CheckParticles()
  {
    ParticleSystem ps = GetComponent<ParticleSystem>();
    // Falls back to the first child. This needs at least one child when the root has no
    // ParticleSystem.
    if (ps == null) ps = transform.GetChild(0).GetComponent<ParticleSystem>();

    if (ps == null)
    {
      yield return StartCoroutine(CheckLifetime(Info.Lifetime));
    }
    else
    {
      while (ps != null)
      {
        // Polls every 0.3 s. IsAlive(true) also counts child systems.
        yield return new WaitForSeconds(0.3f);

        if (!ps.IsAlive(true))
          Die();
      }
    }
  }

  IEnumerator CheckLifetime(float life)
  {
    while ((life -= Time.deltaTime) > 0)
      yield return null;

    Die();
  }

  public void Die()
  {
    switch (Info.DeathState)
    {
      case ObjectMaster.ObjectPoolInfoState.Deactivate:
        gameObject.SetActive(false);
        break;

      case ObjectMaster.ObjectPoolInfoState.Destroy:
        ObjectMaster.Destroy(gameObject);
        break;
    }
  }
}
