/*
 * Animates one shader float, or the alpha of one colour property, on a renderer's material every
 * frame. The value either rises linearly from min to max over duration and then holds, or goes up
 * and back down once over duration. Enabling the component resets the value and restarts the
 * clock.
 */
using UnityEngine;

public class AnimateSetFloat : MonoBehaviour 
{
	public GameObject meshRendererObject;
	public bool isColorAplha;
	public Vector2 minMaxValues = new Vector2(0f, 1f);
	public string floatToChange;
	public float duration = 1f;
	
	public bool isPingPong;
    private float restartTime;
	private float setFloatValue;
    // Use this for initialization
    void Start()
    {
        restartTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
		Material tempMat = meshRendererObject.renderer.material;
		
		if(isPingPong){
			if(Time.time - restartTime < duration){
            	
				// The peak is reached at half the duration. With min 0, max 1 and duration 1, an
				// elapsed time of 0.25 or 0.75 gives PingPong(0.5 or 1.5, 1) = 0.5. After the
				// duration the last value is kept.
				setFloatValue =  (minMaxValues.y-minMaxValues.x) * Mathf.PingPong((Time.time - restartTime)/(duration/2), 1) + minMaxValues.x;
			}
		}
		else{
			if(setFloatValue < minMaxValues.y){
				// With min 0.2, max 1 and duration 2, an elapsed time of 1 gives 0.8 * 0.5 + 0.2 =
				// 0.6. The clamp stops the value at max, and the guard above then freezes it
				// there.
				setFloatValue = Mathf.Min((minMaxValues.y-minMaxValues.x)*((Time.time-restartTime)/duration)+minMaxValues.x, minMaxValues.y);
			}
		}
		
		if(!isColorAplha)
			tempMat.SetFloat(floatToChange, setFloatValue);
			
		if(isColorAplha){
			Color tempColor = tempMat.GetColor(floatToChange);
			tempMat.SetColor(floatToChange, new Color(tempColor.r, tempColor.g, tempColor.b,setFloatValue));
		}
    }
	
	void OnEnable(){
		setFloatValue = 0;
		restartTime = Time.time;
	}
}
