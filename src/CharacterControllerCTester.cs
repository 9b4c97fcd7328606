/*
 * Moves a character that has a required CharacterController, using keyboard axes or a joystick
 * looked up through GameEngine. It crossfades walk, run, sideways and idle clips and turns the
 * character. Input is read only while grounded; in the air the last forwardDirection keeps being
 * applied while gravity lowers its y on each step.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class CharacterControllerCTester : MonoBehaviour {
	
	public float	 forwardSpeed = 6.0F;
	public float	 backwardSpeed = 3.0F;
	public float jumpForce = 2f;
	public float runningSpeed;
	public float animationSpeed = 2f;
	public float animationRunSpeed = 1f;
	public float animBlendLenght;
	
	public AnimationClip runAnimation = null;
	public AnimationClip walkAnimation = null;
	public AnimationClip idleAnimation = null;
	public AnimationClip sidewaysAnimation = null;
	public AnimationClip bowAim = null;
	public AnimationClip bowShoot = null;
	
	private Vector3 forwardDirection = Vector3.zero;
	private float gravity = 9.81f;
	private float movementSpeed = 5f;
	private CharacterController charController = null;
	
	public Joystick rightStick = null;
	private bool aiming = false;
	
	private GameEngine gameEngine = null;
	
	void Start ()
	{
		animation.Stop();
		
		charController = GetComponent<CharacterController> ();
		animation[walkAnimation.name].speed = animationSpeed;
		animation[runAnimation.name].speed = animationRunSpeed;
		animation[idleAnimation.name].speed = animationSpeed;
		animation[sidewaysAnimation.name].speed = animationRunSpeed;
		animation[bowAim.name].speed = animationRunSpeed;
		
		// All clips loop except aim and shoot, so IsPlaying(bowShoot) turns false once a shot
		// finishes.
		animation.wrapMode = WrapMode.Loop;
		animation[bowAim.name].wrapMode = WrapMode.Once;
		animation[bowShoot.name].wrapMode = WrapMode.Once;
		
		gameEngine = GameEngine.Instance();
	}
		
	void FixedUpdate ()
	{	
		if (charController.isGrounded) {
				
				float horizontal = Input.GetAxis("Horizontal");
				float vertical = Input.GetAxis("Vertical");
			
			// The joystick fills only an axis that reads exactly zero. Until it is found, it is
			// looked up on each grounded step and first read on the step after it is found.
			if (rightStick != null)
			{
				if (horizontal == 0) 
				{
					horizontal = rightStick.position.x;
				}
	
				if (vertical == 0) 
				{
					vertical = rightStick.position.y;
				}
			}
			else if (gameEngine != null && gameEngine.joystickInstance != null)
			{
				rightStick = gameEngine.joystickInstance.GetComponent<Joystick>();
			}
				
				
				// The checks run in order and later ones win. Vertical 0.7 first selects walk at
				// forwardSpeed, then run at runningSpeed.
				if(vertical > 0.1f)
				{
				animation [walkAnimation.name].speed = animationSpeed;
				animation.CrossFade (walkAnimation.name, animBlendLenght);
				movementSpeed = forwardSpeed;
				}
				
				if(vertical > 0.5f)
				{
				animation.CrossFade (runAnimation.name, animBlendLenght);
				movementSpeed = runningSpeed;
				}
				
				if(vertical < -0.1f)
				{
				// Walking backward plays the walk clip at a negative speed.
				animation [walkAnimation.name].speed = -animationSpeed;
				animation.CrossFade (walkAnimation.name, animBlendLenght);
				movementSpeed = backwardSpeed;
				}
	
				if(horizontal > 0.1 && vertical == 0)
				{
				animation [sidewaysAnimation.name].speed = animationRunSpeed;
				animation.CrossFade (sidewaysAnimation.name, animBlendLenght);
				}
				
				if(horizontal < -0.1 && vertical == 0)
				{
				animation [sidewaysAnimation.name].speed = -animationRunSpeed;
				animation.CrossFade (sidewaysAnimation.name, animBlendLenght);
				}
				
				// If the shot clip is still playing, idle is queued after it; otherwise it
				// crossfades to idle at once.
				if(!Input.anyKey && animation.IsPlaying(bowShoot.name)){
					animation.CrossFadeQueued(idleAnimation.name, animBlendLenght, QueueMode.CompleteOthers);
				}
				
				if(!Input.anyKey && !animation.IsPlaying(bowShoot.name))
				{
				animation.CrossFade (idleAnimation.name, animBlendLenght);
				}
 
				
				// Horizontal input turns the character by up to 2 degrees per step; movement runs
				// only along the local forward axis.
				transform.Rotate(Vector3.up * 2 * horizontal);
				
				forwardDirection = new Vector3 (0, 0, vertical);

				
				forwardDirection = transform.TransformDirection(forwardDirection);
			}
			
			// Gravity builds up in y and is scaled, along with the rest of the vector, by
			// deltaTime times movementSpeed.
			forwardDirection.y -= gravity * Time.deltaTime;	
			charController.Move (forwardDirection * (Time.deltaTime * movementSpeed));
	}	
}
