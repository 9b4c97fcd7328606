using UnityEngine;

/// <summary>
/// Drives a player character. Start sets clip speeds and wrap modes, Update fires a projectile at
/// whatever a left click hits, and FixedUpdate turns keyboard axes or an on-screen joystick into
/// crossfades, turning and CharacterController movement. Input is read only while grounded; in the
/// air the last forwardDirection keeps being applied while gravity lowers its y on each step. While
/// rightStick is null, the joystick is looked up through GameEngine on each grounded step.
/// </summary>
public class CasterController : MonoBehaviour {

	public float	 forwardSpeed = 6.0F;
	public float	 backwardSpeed = 3.0F;
	public float jumpForce = 2f;
	public float runningSpeed;
	public float animationSpeed = 2f;
	public float animationRunSpeed = 1f;
	public float animBlendLenght;
	public Camera warcaster_camera;
	public GameObject projectilePrefab;
	public Transform spellBallLaunchPosition;
	private RaycastHit hit;
	private Transform target;
	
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
		
		// Every clip loops by default, but aim and shoot play once, so IsPlaying(bowShoot) turns
		// false when the shot ends.
		animation.wrapMode = WrapMode.Loop;
		animation[bowAim.name].wrapMode = WrapMode.Once;
		animation[bowShoot.name].wrapMode = WrapMode.Once;
		
		gameEngine = GameEngine.Instance();
	}
		
	void Update ()
	{	
		//Mouse down
		
		if(Input.GetMouseButtonDown(0)){
 		//this gets our direction so to perform a raycast
 		Ray ray = warcaster_camera.ScreenPointToRay(Input.mousePosition);
 		if(Physics.Raycast(ray, out hit)){
 
				// A collider whose name contains crow, villager or creature, in any letter case,
				// has its transform passed with true; any other hit passes the hit's transform
				// with false.
				if(hit.collider.name.ToLower().Contains("crow") || hit.collider.name.ToLower().Contains("villager") || hit.collider.name.ToLower().Contains("creature"))
				{
					target = hit.collider.transform;
					GameObject spellBall = (GameObject) Instantiate(projectilePrefab, spellBallLaunchPosition.position, spellBallLaunchPosition.rotation);
					spellBall.GetComponent<SpellBallGuidanceSystem>().SetTarget(hit.collider.transform, true);
				} 
				else
				{
					GameObject spellBall = (GameObject) Instantiate(projectilePrefab, spellBallLaunchPosition.position, spellBallLaunchPosition.rotation);
					spellBall.GetComponent<SpellBallGuidanceSystem>().SetTarget(hit.transform, false);
				}

			} 
		}
		
	}

	void FixedUpdate ()
	{
		if (charController.isGrounded) {
				
				float horizontal = Input.GetAxis("Horizontal");
				float vertical = Input.GetAxis("Vertical");
			
			// Keyboard axes take priority, and the joystick fills only an axis that reads exactly
			// zero. A joystick fetched here is first read on the next grounded step.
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
				
				
				// These checks are not exclusive and run in order, so later ones win. With
				// vertical 0.7, the walk branch sets forwardSpeed and the run branch then replaces
				// the clip and sets runningSpeed.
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
				// Walking backward reuses the walk clip, played at a negative speed.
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
				
				// With no key held the character idles, but while the shot clip is still playing,
				// idle is queued to follow it.
				if(!Input.anyKey && animation.IsPlaying(bowShoot.name)){
					animation.CrossFadeQueued(idleAnimation.name, animBlendLenght, QueueMode.CompleteOthers);
				}
				
				if(!Input.anyKey && !animation.IsPlaying(bowShoot.name))
				{
				animation.CrossFade (idleAnimation.name, animBlendLenght);
				}
 
				
				// Horizontal input turns the character by up to 2 degrees per step and picks the
				// sideways clip; movement runs only along the local forward axis.
				transform.Rotate(Vector3.up * 2 * horizontal);
				
				forwardDirection = new Vector3 (0, 0, vertical);

				
				forwardDirection = transform.TransformDirection(forwardDirection);
			}
			
			// The whole vector, including the gravity term, is scaled by deltaTime and
			// movementSpeed. After one 0.02 s step, y is -0.1962; at speed 5 that gives a drop of
			// 0.01962.
			forwardDirection.y -= gravity * Time.deltaTime;	
			charController.Move (forwardDirection * (Time.deltaTime * movementSpeed));
	}
}
