/*
 * Places a protector object at a given position and reacts to animation events. On arrival it
 * plays a sound. On the shot it plays an effect and knocks back nearby enemies. On leaving it
 * stuns them, and at the end it deactivates. PerformAOEAttack only activates and places the
 * object. The event methods have no callers in this class, so they run only when invoked by name,
 * as Unity animation events are.
 */
using UnityEngine;

using FrimaEngine;

public class ProtectorController : MonoBehaviour 
{
    public void PerformAOEAttack(Vector3 aPosition)
    {
        // Only AnimOver deactivates the object, so a second call before then just moves it.
        gameObject.SetActive(true);

        transform.position = aPosition;
    }

    #region Events

    private void AnimIn()
    {
        MonoSingleton<CustomAudioManager>.Instance.PlaySFX( "protector_arrival" );
    }

    private void RotateAndShoot()
    {
        MonoSingleton<FXManager>.Instance.PlaySpiderFX( FXManager.ESpiderFX.PROTECTOR_FX, transform.position, transform.forward, 1.5f, true );
        MonoSingleton<CustomAudioManager>.Instance.PlaySFX( "protector_attack" );
        HitEnemies(false);
    }

    private void AnimOut()
    {
        MonoSingleton<CustomAudioManager>.Instance.PlaySFX( "protector_leave" );
        HitEnemies(true);
	}

	private void AnimOver()
    {
        gameObject.SetActive(false);
    }

    #endregion


    /// <summary>
    /// Only colliders on the ENEMY layer within a radius of 100 are hit. The shooting event knocks
    /// them back without damage, and the leaving event stuns them.
    /// </summary>
    private void HitEnemies( bool aStun )
    {
        // The shift turns the layer index into a one-bit mask, so the sphere test sees only that
        // layer.
        Collider[] lColliders = Physics.OverlapSphere(transform.position, 100, 1 << LayerConstants.ENEMY);
        foreach(Collider lEnemy in lColliders)
        {
            if(aStun) 
            {
                // Every collider on the enemy layer is expected to carry a BaseAttackableObject
                // component.
                lEnemy.GetComponent<BaseAttackableObject>().Stun(5);
            }
            else
            {
                lEnemy.GetComponent<BaseAttackableObject>().ReceiveDamage( transform.position, 0, 5.0f, FXManager.EHeroFX.NORMAL_HIT, GameEnums.HEROES.TAHU_FIRE );
            }            
        }
    }
}
