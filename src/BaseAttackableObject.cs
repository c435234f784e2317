/*
 * Base for objects heroes can attack. It provides empty or default virtual hooks for damage,
 * stunning, shielding and targeting. It keeps EnemyManager's registry in step with pooling:
 * unpooling registers the object, while pooling and destruction unregister it.
 */
using UnityEngine;

public class TargetInfo
{
	public bool mIsShielded;
    public void Destroy()
    {
        
    }
}

public class BaseAttackableObject : MonoBehaviour, FrimaEngine.IPoolObject
{
    private bool mIsTargeted = false;

    public bool IsTargeted
    {
        get { return mIsTargeted; }
        set { mIsTargeted = value; }
    }

    public void Awake()
    {
    }

    public void OnDestroy()
    {
       EnemyManager.UnRegisterEnemy(this);
    }

    /// <summary>
    /// Marks the object as targeted and returns a new TargetInfo whose shield flag is false.
    /// </summary>
    public virtual TargetInfo TagTarget()
    {
        mIsTargeted = true;

        return new TargetInfo();
    }

    public virtual bool IsShielded()
    {
        return false;
    }

    public virtual void ReceiveDamage(Vector3 aSource, int aDamage, float aKnockbakIntensity, FXManager.EHeroFX aHitFX, GameEnums.HEROES aHeroType)
    {
    }

    public virtual void Stun(float aDuration)
    {
        
    }

    public void OnPool()
    {
        EnemyManager.UnRegisterEnemy(this);
    }

    public virtual void OnUnpool()
    {
        EnemyManager.RegisterEnemy(this);
    }
}
