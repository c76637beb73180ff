/*
 * Lets the player place a ball with a touch (on Android/iOS) or a mouse press (in WebGL), aim it
 * by dragging, and launch it on release. It also tints every wall it strikes and, after four
 * distinct walls, moves on to another scene. Start fades the ball out, shrinks it and only then
 * sets canClick, so input is ignored until that chain finishes. The fields canClick, isClicking,
 * wallsHit and tries are shared between Update and OnCollisionEnter2D. Update prepares each shot,
 * and collisions end it by finishing the level or by resetting it on a killer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SA.IOSNative.StoreKit;
using SA.Common.Pattern;


/// <summary>
/// Aim snapping reads sens as a half-width in degrees around each axis, and Start overrides the
/// Inspector value with 4.
/// </summary>
public class Character : MonoBehaviour {
	public float speed;
	Rigidbody2D rb;
	public GameObject[] walls;
	public Appearer[] appearers;
	public Color color;
	public Color wallToColor;
	public List<GameObject> wallsHit;
	public float alphaTime = 0.3f;
	public float sens = 5f;
	Text levelText;
	public bool canClick;
	public float touchrotation;
	public int tries;
	public bool isClicking;
	public menuControl mControl;
	public AudioSource aSource;
	public AudioClip clip1, clip2, clip3, clip4;
	AudioClip bounceClip;
	AudioClip killClip;
	AudioSource ownAudio;




	// Use this for initialization
	void Start () {
		// Bounce and kill sounds play on this added quiet source, while wall tones play on
		// menuControl's source, so the two kinds can overlap.
		ownAudio = gameObject.AddComponent<AudioSource>();
		ownAudio.volume = 0.2f;
		// Needs an object tagged LevelText carrying menuControl; the audio clips and the activated
		// flag used later all come from it.
		mControl = GameObject.FindGameObjectWithTag ("LevelText").GetComponent<menuControl> ();
		aSource = mControl.gameObject.GetComponent<AudioSource> ();
		clip1 = mControl.clip1;
		clip2 = mControl.clip2;
		clip3 = mControl.clip3;
		clip4 = mControl.clip4;
		bounceClip = mControl.bounceClip;
		killClip = mControl.killClip;
		PaymentManager.Instance.LoadStore (false);
		Application.targetFrameRate = 120;
		tries = 0;
		GetComponent<Rigidbody2D> ().freezeRotation = true;
		sens = 4f;
		// The Canvas and level text are kept across scene loads, so later scenes reuse the same UI
		// objects found here.
		DontDestroyOnLoad (GameObject.Find ("Canvas"));

	


		if (GameObject.Find ("LevelText") != null) {
			GameObject.FindGameObjectWithTag ("tries").GetComponent<Button> ().enabled = false;
			levelText = GameObject.Find ("LevelText").GetComponent<Text> ();
			DontDestroyOnLoad (levelText.gameObject);
			// The scene name is shown only when the build index found for the stored lastLevel
			// value is not 23 and the scene is not Finish; in every case the text then fades out
			// over 0.8 s.
			if (SceneUtility.GetBuildIndexByScenePath (PlayerPrefs.GetString ("lastLevel")) != 23) {
				if (SceneManager.GetActiveScene ().name != "Finish") {
					levelText.text = SceneManager.GetActiveScene ().name;
				}			
			}

			LeanTween.textAlpha (levelText.gameObject.GetComponent<RectTransform> (), 0, 0.8f);
		}
		rb = GetComponent<Rigidbody2D> ();

		rb.interpolation = RigidbodyInterpolation2D.Interpolate;

		walls = GameObject.FindGameObjectsWithTag("walls");

		appearers = FindObjectsOfType<Appearer> ();
		// The collider stays off until the first press, so the hidden ball cannot hit anything
		// before it is placed.
		GetComponent<CircleCollider2D> ().enabled = false;

		// The fade, the shrink to 0.3 scale and the enabling of input are chained through
		// completion callbacks.
		LeanTween.alpha (gameObject, 0, 1.0f).setOnComplete (onAlphaComplete);


	}


	void onAlphaComplete(){
		LeanTween.scale (gameObject, new Vector3 (0.3f, 0.3f, 0.3f), 0.01f).setOnComplete (onScaleComplete);
	}
	void onScaleComplete(){
		canClick = true;
	}

	// Update is called once per frame

	void Update () {



		if (canClick) {
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
				if (Input.touchCount > 0) {
					if (Input.GetTouch (0).phase == TouchPhase.Began) {

						// The press starts a new shot: appearers go back to translucent triggers,
						// the ball is stopped, the list of hit walls is cleared, and the ball is
						// moved to the pointer at z = -1.
						isClicking = true;

						foreach (var item in appearers) {
							LeanTween.alpha (item.gameObject, 0.4f, 0.5f);
							item.gameObject.GetComponent<Collider2D> ().isTrigger = true;
						}
						GetComponent<CircleCollider2D> ().enabled = true;
						rb.velocity = new Vector2 (0f, 0f);
						wallsHit.Clear ();
						// Alpha snaps to 0 and then fades to 1, so the ball fades in again at each
						// new spot.
						LeanTween.alpha (gameObject, 0, 0.001f);
						transform.position = new Vector3 (Camera.main.ScreenToWorldPoint (Input.mousePosition).x, Camera.main.ScreenToWorldPoint (Input.mousePosition).y, -1f);
						GetComponent<LineRenderer> ().enabled = true;
						GetComponent<LineRenderer> ().positionCount = 0;
						LeanTween.alpha (gameObject, 1, alphaTime);

						foreach (GameObject item in walls) {
							LeanTween.color (item, color, 0.7f);
						}

						// The equality check means the tries button appears only on the press
						// after exactly ten launches, and not in the Donate or Finish scenes or
						// when mControl.activated is set.
						if (tries == 10) {
							if (SceneManager.GetActiveScene ().name != "Donate") {
								if (SceneManager.GetActiveScene ().name != "Finish" && mControl.activated == false) {
									GameObject triesButton = GameObject.FindGameObjectWithTag ("tries");
									GameObject tryText = GameObject.FindGameObjectWithTag ("trytext");
									LeanTween.textAlpha (tryText.GetComponent<RectTransform> (), 1.0f, 1.5f);
									triesButton.GetComponent<Button> ().enabled = true;
								}

							}

						}
						// Returning here keeps the release and drag handling below from also
						// running in the frame the touch began.
						return;

					}
				}

				if (Input.touchCount > 0) {
					if (Input.GetTouch (0).phase == TouchPhase.Ended) {
						isClicking = false;

						if (GetComponent<LineRenderer> ().enabled.Equals (true)) {
							// The impulse is applied only while the ball is still, so a release
							// during flight launches nothing and does not count as a try.
							if (rb.velocity.Equals (new Vector2 (0f, 0f))) {

								// The launch follows transform.up, which the aiming code below has
								// already rotated toward the pointer.
								rb.AddForce (speed * transform.up, ForceMode2D.Impulse);
								tries++;

								foreach (var item in appearers) {
									LeanTween.alpha (item.gameObject, 0.4f, 0.5f);
									item.gameObject.GetComponent<Collider2D> ().isTrigger = true;
								}
							}

							GetComponent<LineRenderer> ().enabled = false;
						}
					}
				}

				if (Input.touchCount > 0 && isClicking) {




					Vector3 t = Input.mousePosition;
					Vector3 dir = Camera.main.ScreenToWorldPoint( t) - transform.position;

					dir.Normalize ();
					LineRenderer linerend = gameObject.GetComponent<LineRenderer> ();
					// The formula for norm is rotation - 90, with rotation in (-180, 180], so norm
					// falls in (-270, 90]. Example: pointing straight left gives rotation 180 and
					// norm 90, which snaps to z = 90 and aims the ball left along a horizontal
					// line.
					float rotation = Mathf.Atan2 (dir.y, dir.x) * Mathf.Rad2Deg;
					Vector3 touchpos = Camera.main.ScreenToWorldPoint(t);

					linerend.positionCount = 2;

					float norm = rotation - 90;
			
					touchrotation = norm;
					if (norm>90-sens&&norm<90+sens) {
						linerend.SetPosition (1, new Vector3 (touchpos.x, transform.position.y, -10));
						transform.rotation = Quaternion.Euler(new Vector3(0,0,90) );
					} else if(norm<-270+sens && norm> -271) {
						transform.rotation = Quaternion.Euler(new Vector3(0,0,90) );
						linerend.SetPosition (1, new Vector3 (touchpos.x, transform.position.y, -10));
					}
					
					else if ( norm>-90-sens&&norm<-90+sens) {

						transform.rotation = Quaternion.Euler(new Vector3(0,0,-90) );
						linerend.SetPosition (1, new Vector3 (touchpos.x, transform.position.y, -10));
				
					}else if(norm<0 + sens && norm>0-sens){
					
						transform.rotation = Quaternion.Euler (new Vector3 (0, 0, 0));
						linerend.SetPosition (1, new Vector3 (transform.position.x, touchpos.y, -10));
					}

					else if (norm> -180-sens&&norm<-180+sens) {
						
						transform.rotation = Quaternion.Euler (new Vector3 (0, 0, -180));
						linerend.SetPosition (1, new Vector3 (transform.position.x, touchpos.y, -10));
					} else {
						transform.rotation = Quaternion.Euler (new Vector3 (0, 0, rotation - 90));
						linerend.SetPosition (1, touchpos);
					}



					linerend.gameObject.SetActive (true);
					Vector3 newpos = transform.position;



					linerend.positionCount = 2;
					// The line always starts at the ball, so it draws the aim from the ball to the
					// snapped or exact end point.
					linerend.SetPosition (0, newpos);


				}
			}
			if (Application.platform == RuntimePlatform.WebGLPlayer) {
				// The WebGL path repeats the touch logic. The else-if chain handles a press, a
				// hold and a release each in different frames.
				if (Input.GetMouseButtonDown (0)) {

					isClicking = true;

					foreach (var item in appearers) {
						LeanTween.alpha (item.gameObject, 0.4f, 0.5f);
						item.gameObject.GetComponent<Collider2D> ().isTrigger = true;
					}
					GetComponent<CircleCollider2D> ().enabled = true;
					rb.velocity = new Vector2 (0f, 0f);
					wallsHit.Clear ();
					LeanTween.alpha (gameObject, 0, 0.001f);
					transform.position = new Vector3 (Camera.main.ScreenToWorldPoint (Input.mousePosition).x, Camera.main.ScreenToWorldPoint (Input.mousePosition).y, -1f);
					GetComponent<LineRenderer> ().enabled = true;
					GetComponent<LineRenderer> ().positionCount = 0;
					LeanTween.alpha (gameObject, 1, alphaTime);

					foreach (GameObject item in walls) {
						LeanTween.color (item, color, 0.7f);
					}


					if (tries == 10) {
						if (SceneManager.GetActiveScene ().name != "Donate") {
							if (SceneManager.GetActiveScene ().name != "Finish" && mControl.activated == false) {
								GameObject triesButton = GameObject.FindGameObjectWithTag ("tries");
								GameObject tryText = GameObject.FindGameObjectWithTag ("trytext");
								LeanTween.textAlpha (tryText.GetComponent<RectTransform> (), 1.0f, 1.5f);
								triesButton.GetComponent<Button> ().enabled = true;
							}
						}
					}
				}


				else if (Input.GetMouseButton (0)) {

					if (isClicking) {




						Vector3 t = Input.mousePosition;
						Vector3 dir = Camera.main.ScreenToWorldPoint (t) - transform.position;

						dir.Normalize ();
						LineRenderer linerend = gameObject.GetComponent<LineRenderer> ();
						float rotation = Mathf.Atan2 (dir.y, dir.x) * Mathf.Rad2Deg;
						Vector3 touchpos = Camera.main.ScreenToWorldPoint (t);

						linerend.positionCount = 2;

						float norm = rotation - 90;

						touchrotation = norm;
						if (norm > 90 - sens && norm < 90 + sens) {
							linerend.SetPosition (1, new Vector3 (touchpos.x, transform.position.y, -10));
							transform.rotation = Quaternion.Euler (new Vector3 (0, 0, 90));
						} else if (norm < -270 + sens && norm > -271) {
							transform.rotation = Quaternion.Euler (new Vector3 (0, 0, 90));
							linerend.SetPosition (1, new Vector3 (touchpos.x, transform.position.y, -10));
						}

						else if (norm > -90 - sens && norm < -90 + sens) {

							transform.rotation = Quaternion.Euler (new Vector3 (0, 0, -90));
							linerend.SetPosition (1, new Vector3 (touchpos.x, transform.position.y, -10));

						} else if (norm < 0 + sens && norm > 0 - sens) {

							transform.rotation = Quaternion.Euler (new Vector3 (0, 0, 0));
							linerend.SetPosition (1, new Vector3 (transform.position.x, touchpos.y, -10));
						}

						else if (norm > -180 - sens && norm < -180 + sens) {

							transform.rotation = Quaternion.Euler (new Vector3 (0, 0, -180));
							linerend.SetPosition (1, new Vector3 (transform.position.x, touchpos.y, -10));
						} else {
							transform.rotation = Quaternion.Euler (new Vector3 (0, 0, rotation - 90));
							linerend.SetPosition (1, touchpos);
						}



						linerend.gameObject.SetActive (true);
						Vector3 newpos = transform.position;



						linerend.positionCount = 2;
						linerend.SetPosition (0, newpos);


					}
				}

				else if (Input.GetMouseButtonUp (0)) {
					
					isClicking = false;
					if (GetComponent<LineRenderer> ().enabled.Equals (true)) {
						if (rb.velocity.Equals (new Vector2 (0f, 0f))) {

							rb.AddForce (speed * transform.up, ForceMode2D.Impulse);
							tries++;

							foreach (var item in appearers) {
								LeanTween.alpha (item.gameObject, 0.4f, 0.5f);
								item.gameObject.GetComponent<Collider2D> ().isTrigger = true;
							}
						}

						GetComponent<LineRenderer> ().enabled = false;
					}
					}
			}
		}

	}



	/// <summary>
	/// Collisions sort by tag: Bouncer plays a sound, walls score, killer resets the shot.
	/// </summary>
	public void OnCollisionEnter2D(Collision2D coll){


		if (coll.gameObject.tag.Equals ("Bouncer")) {
			ownAudio.clip = bounceClip;
			ownAudio.Play ();
		}


		if (coll.gameObject.tag.Equals("walls")) {
			// A wall counts only while nothing is pressed, so hits during aiming are ignored.
			if (Input.touchCount < 1 && !Input.GetMouseButton(0)&& !Input.GetMouseButtonDown(0)) {

				LeanTween.cancel (coll.gameObject);
				LeanTween.color (coll.gameObject, wallToColor, 0.7f);

				// Each wall counts once per shot. The new count (1 to 4) picks the tone: a second
				// distinct wall plays clip2.
				if (wallsHit.Contains (coll.gameObject) == false) {
					wallsHit.Add (coll.gameObject);
					switch (wallsHit.Count) {
					case 1:
						aSource.clip = clip1;
						aSource.Play ();
						break;
					case 2:
						aSource.clip = clip2;
						aSource.Play ();
						break;
					case 3:
						aSource.clip = clip3;
						aSource.Play ();
						break;
					case 4:
						aSource.clip = clip4;
						aSource.Play ();
						break;

					}
					// On the fourth distinct wall the ball stops, loses its collider and grows to
					// scale 30 with an ease-in. The level is also recorded in PlayerPrefs.
					if (wallsHit.Count.Equals (4)) {
						canClick = false;
						rb.velocity = new Vector2 (0f, 0f);
						gameObject.GetComponent<CircleCollider2D> ().enabled = false;
						LeanTween.scale (gameObject, new Vector3 (30, 30, 30), 1.3f).setEaseInQuad ();
						// lastLevel stores the next build index as text, and the finished scene's
						// name is stored with the value "yes".
						PlayerPrefs.SetString ("lastLevel", (SceneManager.GetActiveScene ().buildIndex + 1).ToString ());
						PlayerPrefs.SetString (SceneManager.GetActiveScene ().name, "yes");
						// If the next scene is not Finish and the lookup is not 23, the next index
						// appears as the level text, and the tries text fades out.
						if (levelText != null && SceneUtility.GetBuildIndexByScenePath (PlayerPrefs.GetString ("lastLevel")) != 23) {
							if (SceneUtility.GetScenePathByBuildIndex (SceneManager.GetActiveScene ().buildIndex + 1) != "Assets/Scenes/Finish.unity") {
								levelText.text = (SceneManager.GetActiveScene ().buildIndex + 1).ToString ();
								LeanTween.textAlpha (levelText.gameObject.GetComponent<RectTransform> (), 1, 1.5f).setOnComplete (onTextComplete);
								GameObject tryText = GameObject.FindGameObjectWithTag ("trytext");
								LeanTween.textAlpha (tryText.GetComponent<RectTransform> (), 0, 1.5f);
							} 

						}
						// Otherwise the level text is emptied. Either branch fades the text in,
						// and onTextComplete loads the next scene.
						if (SceneUtility.GetBuildIndexByScenePath (PlayerPrefs.GetString ("lastLevel")) == 23 || (SceneUtility.GetScenePathByBuildIndex (SceneManager.GetActiveScene ().buildIndex + 1) == "Assets/Scenes/Finish.unity" )) {
							levelText.text = string.Empty;
							LeanTween.textAlpha (levelText.gameObject.GetComponent<RectTransform> (), 1, 1.5f).setOnComplete (onTextComplete);
						}

					}


				}



			}
		}

		// A killer hit restores wall colors and appearers, hides the aim line and fades the ball
		// out. The ball stays where it is until the next press moves it.
		if (coll.gameObject.tag.Equals("killer")) {
			foreach (GameObject item in walls) {
				LeanTween.color (item, color, 0.7f);
			}
			foreach (var item in appearers) {
				LeanTween.alpha (item.gameObject, 0.4f, 0.5f);
				item.gameObject.GetComponent<Collider2D> ().isTrigger = true;
			}
			ownAudio.clip = killClip;
			ownAudio.Play ();
			GetComponent<LineRenderer> ().enabled = false;
			LeanTween.alpha (gameObject, 0, 0.3f);
			rb.velocity = new Vector2 (0f, 0f);
			wallsHit.Clear ();
			// Unlike the press handling, this check does not look at the scene name.
			if (tries == 10 && mControl.activated == false) {
				GameObject triesButton = GameObject.FindGameObjectWithTag ("tries");
				GameObject tryText = GameObject.FindGameObjectWithTag ("trytext");
				LeanTween.textAlpha (tryText.GetComponent<RectTransform> (), 1.0f, 1.5f);
				triesButton.GetComponent<Button> ().enabled = true;		
			}

		}
	}


		/// <summary>
		/// This runs only after the level text fade-in, so the scene change waits for the text. The
		/// stored lastLevel is looked up as a scene path.
		/// </summary>
		void onTextComplete(){
		// SceneUtility returns -1 when no scene matches, so a valid index other than 23 loads the
		// next build index.
		if (SceneUtility.GetBuildIndexByScenePath (PlayerPrefs.GetString ("lastLevel")) >= 0 && SceneUtility.GetBuildIndexByScenePath(PlayerPrefs.GetString ("lastLevel")) !=23) {
			SceneManager.LoadScene (SceneManager.GetActiveScene ().buildIndex + 1);
		} else if(SceneUtility.GetBuildIndexByScenePath (PlayerPrefs.GetString ("lastLevel")) ==23) {
			// A lookup of exactly 23 loads Donate, and the -1 case falls through to Finish.
			SceneManager.LoadScene ("Donate");
		}
		else{
			SceneManager.LoadScene ("Finish");
		}
	}

}
