/*
 * Guards Unity's global time scale with a priority. A setter may change it only if its priority is
 * at least that of the last setter that left it off 1.0.
 */
using FrimaEngine;
using UnityEngine;

[FrimaManager]
public class TimeScaleManager : MonoSingleton<TimeScaleManager>
{
    private GameEnums.TIME_SCALE_SETTER m_PreviousTimeScalePriority;

	protected override void Init ()
	{
	}

    public void SetTimeScale( float aTimeScale, GameEnums.TIME_SCALE_SETTER aSetterPriority )
    {
        if( aSetterPriority >= m_PreviousTimeScalePriority )
        {
            Time.timeScale = aTimeScale;

            // Restoring 1.0 resets the priority to NONE. After TUTORIAL sets 0, any setter ranked
            // below TUTORIAL is ignored until a TUTORIAL-or-higher setter sets 1.0.
            if( aTimeScale == 1.0f )
            {
                m_PreviousTimeScalePriority = GameEnums.TIME_SCALE_SETTER.NONE;
            }
            else
            {
                m_PreviousTimeScalePriority = aSetterPriority;
            }
        }
    }
}
