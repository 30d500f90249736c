/*
 * Turns per-frame gamepad, mouse and keyboard input into camera yaw and pitch, character facing
 * and movement, and also handles path following, delayed teleports and the spectator, sprint, aim
 * and block queries. GetMovementInput resolves raw input into a flat direction relative to the
 * camera. ControllerMoveInput and KeyboardMoveInput hand that direction to ProcessRotation, then
 * translate the character along its own forward vector. Camera state lives in CameraManager.inst
 * arrays indexed by rpgCharacter.cameraID. The camera and movement methods act only when
 * _pview.isMine, and currentInput written here is read again by TriggerJump to choose a jump
 * direction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class CharController : MonoBehaviour {
	/// <summary>
	/// On a controller, the right stick drives yaw and, optionally, pitch. The mouse has three
	/// modes: Batman (cursor always locked, mouse axes scaled by 15), unlocked drag (middle button,
	/// delta from the last cursor position) and locked drag (middle button, mouse axes scaled by
	/// 10). The keyboard turn keys then apply whenever no drag is active.
	/// </summary>
	private void ProcessCameraRotation() {

		if (_pview.isMine && rpgCharacter._user != null) {

			if (rpgCharacter.inputMode == InputMode.Controller) {
				float xRot = IC.inst.GetAxisX(rpgCharacter.controllerID, Sticks.Right);

				// Manual pitch runs only when auto pitch is off, no DragonController instance
				// exists, and the game state is Game or Test.
				if(!rpgCharacter._user.s.autoCameraPitch && DragonController.inst == null){
					if(GM.inst.state == GameState.Game || GM.inst.state == GameState.Test)
					{
						float yRot = IC.inst.GetAxisY(rpgCharacter.controllerID, Sticks.Right);

						if(rpgCharacter._user.s.invertPitch)
							yRot = -yRot;

						if (!Mathf.Approximately(yRot, 0)) {
							Vector3 cPivot = CameraManager.inst.cameraPitch[rpgCharacter.cameraID].localEulerAngles;
							// Pitch is held between 0 and 35 degrees. Sprinting multiplies the
							// turn rate by 1.5.
							cPivot.x = Mathf.Clamp(cPivot.x + (yRot * CameraManager.inst.rotationMultiplier * Time.deltaTime * (sprinting ? 1.5f : 1)), 0, 35);
							// Slerping toward the clamped target at deltaTime * 25 eases the pitch
							// instead of snapping it; the mouse path uses 15.
							CameraManager.inst.cameraPitch[rpgCharacter.cameraID].localEulerAngles = Vector3.Slerp(CameraManager.inst.cameraPitch[rpgCharacter.cameraID].localEulerAngles, cPivot, Time.deltaTime * 25);
						}
					}
				}

				if (!Mathf.Approximately(xRot, 0)) {
					// Yaw turns the camera's rotate transform about world up. The rate scales by
					// the user's cameraRotSpeed[0] and rotationMultiplier, and by 1.5 while
					// sprinting.
					CameraManager.inst.cameraRotate[rpgCharacter.cameraID].Rotate(new Vector3(0, -xRot * Time.deltaTime * rpgCharacter._user.s.cameraRotSpeed[0] * CameraManager.inst.rotationMultiplier * (sprinting ? 1.5f : 1), 0), Space.World);
				}

			} else if (rpgCharacter.inputMode == InputMode.Mouse) {
				float xRot = 0;
				float yRot = 0;

				// Batman mode locks and hides the cursor every frame, so mouse motion turns the
				// camera continuously without holding a button.
				if (rpgCharacter._user.s.mouseInputType == MouseInputType.Batman) {
					isMMouseDragging = true;
					Cursor.visible = false;

					xRot = Input.GetAxis ("Mouse X") * -Time.deltaTime * mmbSensitivity * rpgCharacter._user.s.cameraRotSpeed [0] * 15.0f;
					yRot = Input.GetAxis ("Mouse Y") * Time.deltaTime * mmbSensitivity * rpgCharacter._user.s.cameraRotSpeed [0] * 15.0f;
					Cursor.lockState = CursorLockMode.Locked;

				} else if (!rpgCharacter._user.s.lockCursor) {
					//Dragging
					if (isMMouseDragging) {
						if (Input.GetMouseButton (2)) {
							// The delta is last minus current position, so moving the cursor 10
							// pixels right gives a negative xRot, which the negation on the yaw
							// line turns into a positive rotation.
							xRot = (lastMMDragPos - Input.mousePosition).x * Time.deltaTime * rpgCharacter._user.s.cameraRotSpeed [0] * mmbSensitivity;
							yRot = (lastMMDragPos - Input.mousePosition).y * Time.deltaTime * rpgCharacter._user.s.cameraRotSpeed [0] * mmbSensitivity;
							lastMMDragPos = Input.mousePosition;
							Cursor.visible = false;
						} else {
							isMMouseDragging = false;
							// On release the stored position resets; the next press seeds it with
							// the current cursor position, so the first drag frame has zero delta
							// instead of a jump measured from the origin.
							lastMMDragPos = Vector3.zero;
							Cursor.visible = true;
						}
					} else {
						if (Input.GetMouseButton (2)) {
							isMMouseDragging = true;
							lastMMDragPos = Input.mousePosition;
							Cursor.visible = false;
						} else {
							Cursor.visible = true;
						}
					}
				} else {
					//Locked
					if (isMMouseDragging) {
						if (Input.GetMouseButton (2)) {
							xRot = Input.GetAxis ("Mouse X") * -Time.deltaTime * rpgCharacter._user.s.cameraRotSpeed [0] * mmbSensitivity  * 10.0f;
							yRot = Input.GetAxis ("Mouse Y") * Time.deltaTime * rpgCharacter._user.s.cameraRotSpeed [0] * mmbSensitivity  * 10.0f;
							Cursor.lockState = CursorLockMode.Locked;
						} else {
							isMMouseDragging = false;
							Cursor.lockState = CursorLockMode.None;
						}
					} else {
						if (Input.GetMouseButton (2)) {
							isMMouseDragging = true;
							Cursor.lockState = CursorLockMode.Locked;
						} else {
							Cursor.lockState = CursorLockMode.None;
						}
					}
				}

				//Keyboard Camera Control
				if (!isMMouseDragging) {
					// Each turn key sets xRot to ±1, replacing any mouse value. If both keys are
					// held, TurnLeft wins because it is checked last.
					if (IC.inst.GetKey (KBAction.TurnRight)) {
						xRot = -1;
					}
					
					if (IC.inst.GetKey(KBAction.TurnLeft)) {
						xRot = 1;
					}
				}	
				if (xRot != 0) {
					// The ±8 clamp limits a fast mouse flick; a key press gives only 1, so
					// keyboard turning runs at the slow end.
					xRot = Mathf.Clamp(xRot, -8, 8);
					CameraManager.inst.cameraRotate[rpgCharacter.cameraID].Rotate(new Vector3(0, -xRot * Time.deltaTime  * CameraManager.inst.rotationMultiplier * (sprinting ? 1.5f : 1), 0), Space.World);
				}

				if(!rpgCharacter._user.s.autoCameraPitch && DragonController.inst == null){
					if(GM.inst.state == GameState.Game || GM.inst.state == GameState.Test)
					{
						if(rpgCharacter._user.s.invertPitch)
							yRot = -yRot;

						// Inversion happens before the clamp, so pitch is limited to ±8 either
						// way.
						yRot = Mathf.Clamp(yRot, -8, 8);

						if (!Mathf.Approximately(yRot, 0)) {
							Vector3 cPivot = CameraManager.inst.cameraPitch[rpgCharacter.cameraID].localEulerAngles;
							cPivot.x = Mathf.Clamp(cPivot.x + (yRot * CameraManager.inst.rotationMultiplier * Time.deltaTime * (sprinting ? 1.5f : 1)), 0, 35);
							CameraManager.inst.cameraPitch[rpgCharacter.cameraID].localEulerAngles = Vector3.Slerp(CameraManager.inst.cameraPitch[rpgCharacter.cameraID].localEulerAngles, cPivot, Time.deltaTime * 15);
						}
					}
				}
			}
			/////CAM PIVOT//////
			if(moving){
				// moveTimer climbs to 1 over a second of movement and falls back to 0 within 0.2
				// seconds of stopping.
				moveTimer = Mathf.Clamp(moveTimer + Time.deltaTime,0,1);
			}else{
				moveTimer = Mathf.Clamp(moveTimer - Time.deltaTime*5,0,1);
			}

			float angle = Vector3.Angle(CameraManager.inst.cameraRotate[rpgCharacter.cameraID].forward, _transform.forward);

			if(moveTimer > 0){
				// The target is (angle - 90) * 0.3. Facing across the camera (90°) gives 0, facing
				// the same way as the camera gives -27, and facing the camera gives +27. The lerp
				// rate grows with moveTimer; once still, the delta drifts back to 0 at half rate.
				CameraManager.inst.cameraPivotXdelta[rpgCharacter.cameraID] = Mathf.LerpAngle(CameraManager.inst.cameraPivotXdelta[rpgCharacter.cameraID], (angle-90)*0.3f, Time.deltaTime*(moveTimer));
			}else{
				CameraManager.inst.cameraPivotXdelta[rpgCharacter.cameraID] = Mathf.LerpAngle(CameraManager.inst.cameraPivotXdelta[rpgCharacter.cameraID], 0, Time.deltaTime*0.5f);
			}
		}
	}

	/// <summary>
	/// Returns a horizontal unit direction and outputs the raw vertical and horizontal axes, also
	/// storing them in currentInput. The controller path delegates to GetThumbstickRotation. Any
	/// other input mode leaves both outputs at zero and returns Vector3.zero.
	/// </summary>
	private Vector3 GetMovementInput(out float vert, out float horiz) {
		vert = 0;
		horiz = 0;

		if (rpgCharacter.inputMode == InputMode.Controller) {
			vert = IC.inst.GetAxisY(rpgCharacter.controllerID, Sticks.Left);	//forward
			horiz = IC.inst.GetAxisX(rpgCharacter.controllerID, Sticks.Left);	//right

			debugMove.x = vert;
			debugMove.y = horiz;

			currentInput.x = horiz;
			currentInput.y = vert;

			return GetThumbstickRotation(horiz, vert);

		} else if (rpgCharacter.inputMode == InputMode.Mouse) {
			vert = keyboardInput.y;
			horiz = keyboardInput.x;

			currentInput.x = horiz;
			currentInput.y = vert;

			Vector3 xDir = Vector3.zero;
			Vector3 yDir = Vector3.zero;

			xDir = CameraManager.inst.cameraRotate [rpgCharacter.cameraID].right * horiz;
			yDir = CameraManager.inst.cameraRotate [rpgCharacter.cameraID].forward * vert;

			// Any vertical part of the camera axes is dropped before normalizing, so the direction
			// stays on the ground plane and diagonal input still has length 1.
			xDir.y = 0;
			yDir.y = 0;

			return (xDir + yDir).normalized;
		}

		return Vector3.zero;
	}

	/// <summary>
	/// Reports moved only when a stick passes the dead zone and moveMulti is non-zero. If there is
	/// no steering input, the head turns toward the nearest pickup instead.
	/// </summary>
	private void ControllerMoveInput(float moveMulti, bool sprinting, out bool moved) {
		moved = false;

		if (_pview.isMine) {
			float vert = 0;
			float horiz = 0;

			Vector3 newLook = GetMovementInput (out vert, out horiz);

			if (newLook != Vector3.zero) {
				float rotationSpeed = playerRotSpeed;
				
				// Attacking freezes turning entirely, whereas KeyboardMoveInput freezes it only
				// when mouseLockOn is set.
				if (attacking) {
					rotationSpeed = 0;
				} else 	if (!isGrounded) {
					// Turning is slowed to 0.1 of its rate while airborne, so steering mid
					// jump is limited.
					rotationSpeed *= 0.1f;
				}

				// While steering, the head eases back to straight ahead at twice the rotation
				// speed.
				headLook.localRotation = Quaternion.Lerp(headLook.localRotation, Quaternion.identity, Time.deltaTime * rotationSpeed * 2);
				
				newLook = ProcessRotation (newLook, rotationSpeed);
			} else if (nearestPickup != null) {
				headLook.LookAt(nearestPickup.transform.position);
				Vector3 euler = new Vector3(0f, headLook.localEulerAngles.y, 0f);

				// Head yaw is kept within 30 degrees either side: 0–30 on the right, 330–360 on
				// the left. Exactly 180 falls through unclamped.
				if(euler.y < 180){
					euler.y = Mathf.Clamp (euler.y, 0f, 30f);
				}else if(euler.y > 180){
					euler.y = Mathf.Clamp (euler.y, 330f, 360f);
				}

				headLook.localEulerAngles = euler;	
			} else {
				headLook.localRotation = Quaternion.Lerp(headLook.localRotation, Quaternion.identity, Time.deltaTime * playerRotSpeed);
			}

			// Both sticks use 0.1 as the dead zone for movement.
			if (Mathf.Abs (horiz) > 0.1f || Mathf.Abs (vert) > 0.1f) {
				if (moveMulti != 0) {
					if (physicsMove) {
						// The physics path uses MovePosition at twice the speed of the Translate
						// path.
						_rigidbody.MovePosition (_transform.position + _transform.forward * moveMulti * 2 * Time.deltaTime);
					} else {
						_transform.Translate (_transform.forward * moveMulti * Time.deltaTime, Space.World);
					}
					
					moved = true;
					debugMoving = true;
				} else {
					debugMoving = false;
				}
			} else {
				debugMoving = false;
			}
		}
	}

	/// <summary>
	/// Moves the character along its forward vector at the larger axis magnitude. When the last
	/// attack came from the mouse, the character may face the mouse instead.
	/// </summary>
	private void KeyboardMoveInput(float moveMulti, bool sprinting, out bool moved) {
		moved = false;

		if (_pview.isMine) {
			float vert = 0;
			float horiz = 0;

			Vector3 newLook = GetMovementInput (out vert, out horiz);

			//override the look direction if this is an attack order, we need to face the direction of the mouse
			if(lastMouseAttackInput == MouseAttackInput.Mouse)
			{
				// Facing follows mouseLook only while aiming with the Default mouse type and a
				// non-zero mouseLook; otherwise the key direction stands.
				if (aiming && UserManager.master.s.mouseInputType == MouseInputType.Default) {
					if(mouseLook != Vector3.zero) {
						newLook = mouseLook;
					}
				}
			}

			if (newLook != Vector3.zero) {
				headLook.localRotation = Quaternion.Lerp(headLook.localRotation, Quaternion.identity, Time.deltaTime * playerRotSpeed * 2);
			
				float rotationSpeed = playerRotSpeed;
				
				if (attacking && rpgCharacter._user.s.mouseLockOn) {
					rotationSpeed = 0;
				} 
				else if (!isGrounded) {
					rotationSpeed *= 0.1f;
				}
				//mouse is held so lock rotation
				if(GetPrimaryAttackButtonRaw()) {
					
				} else {
					// Holding the primary attack button skips this rotation, so the facing stays
					// locked while attacking.
					newLook = ProcessRotation(newLook, rotationSpeed);
				}
				
			} else if (nearestPickup != null) {
				//head look the pickup to the sides only
				headLook.LookAt (nearestPickup.transform.position);
				Vector3 euler = new Vector3(0f, headLook.localEulerAngles.y, 0f);

				if(euler.y < 180){
					euler.y = Mathf.Clamp (euler.y, 0f, 30f);
				}else if(euler.y > 180){
					euler.y = Mathf.Clamp (euler.y, 330f, 360f);
				}

				headLook.localEulerAngles = euler;
			} else {
				headLook.localRotation = Quaternion.Lerp(headLook.localRotation, Quaternion.identity, Time.deltaTime * playerRotSpeed);
			}

			if (vert != 0 || horiz != 0) {
				if (moveMulti != 0) {
					// Speed uses the larger axis rather than the vector length: keys (1, 1) give
					// 1, not 1.41, so diagonal movement is no faster than straight movement.
					float largestValue = Mathf.Abs(horiz) > Mathf.Abs(vert) ? Mathf.Abs(horiz) : Mathf.Abs(vert);
					_transform.Translate(_transform.forward * largestValue * moveMulti * Time.deltaTime, Space.World);
					moved = true;
				}
			}
		}
	}

	/// <summary>
	/// If the target is more than 90 degrees away, the lerp rate triples so reversals turn quickly.
	/// With rotSpeed 10 and deltaTime 0.02, the factor is 0.2 under 90 degrees and 0.6 over. The
	/// look vector is returned unchanged.
	/// </summary>
	private Vector3 ProcessRotation(Vector3 look, float rotSpeed) {
		
		if (Quaternion.Angle(_transform.rotation, Quaternion.LookRotation (look)) < 90) {
			_transform.rotation = Quaternion.Lerp (_transform.rotation, Quaternion.LookRotation (look), Time.deltaTime * rotSpeed);
		} else {
			_transform.rotation = Quaternion.Lerp (_transform.rotation, Quaternion.LookRotation (look), Time.deltaTime * rotSpeed * 3);
		}

		return look;
	}

	/// <summary>
	/// Moves and turns toward mouseLook while the left button is held and block is not. It returns
	/// early when the current collider is tagged Enemy and lies within weaponRange, so the
	/// character stays put in reach of its target.
	/// </summary>
	private void ProcessMouseMovement(float moveMulti, bool sprinting, out bool moved) {
		moved = false;

		if (_pview.isMine) {

			bool blocking = GetBlockInput ();

			if (Input.GetMouseButton (0) && !blocking) {
				if (currentCollider != null && currentCollider.CompareTag("Enemy")) {
					if (Vector3.Distance (_collider.bounds.center, currentTarget) < weaponRange) {
						return;
					}
				}

				if (rpgCharacter._user.s.mouseInputType == MouseInputType.Batman) {
					if (mouseLook != Vector3.zero && !attacking) {
						//rotate slowly alongside the horizontal input if present, but keep strong facing camera
						if (currentInput.x == 0 && currentInput.y == 0) {
							// With no movement input, the character turns to the mouse direction;
							// otherwise it turns to the camera's forward.
							_transform.rotation = Quaternion.Lerp (_transform.rotation, Quaternion.LookRotation (mouseLook), Time.deltaTime * playerRotSpeed);
						} else {
							_transform.rotation = Quaternion.Lerp (_transform.rotation, Quaternion.LookRotation (CameraManager.inst.cameraRotate[rpgCharacter.cameraID].forward), Time.deltaTime * playerRotSpeed);
						}
					}

				} else {

					//rotate the character to face the mouse
					if (mouseLook != Vector3.zero && !attacking) {
						if(lastMouseAttackInput == MouseAttackInput.Mouse) {
							_transform.rotation = Quaternion.Lerp (_transform.rotation, Quaternion.LookRotation (mouseLook), Time.deltaTime * playerRotSpeed);
						}
					}
				}

				//move the character in that direction, if it's moved out of the deadzone
				float vert = mouseLook.z;
				// mouseLook's x and z act as the two axes; movement also needs mouseMagnitude
				// above mouseDeadZoneMagnitude.
				float horiz = mouseLook.x;

				if (vert != 0 || horiz != 0) {
					if (moveMulti != 0 && mouseMagnitude > mouseDeadZoneMagnitude) {
						float largestValue = Mathf.Abs (horiz) > Mathf.Abs (vert) ? Mathf.Abs (horiz) : Mathf.Abs (vert);
						_transform.Translate (_transform.forward * largestValue * moveMulti * Time.deltaTime, Space.World);
						moved = true;
					}
				}
			} else if (blocking) {
			}
		}
	}

	/// <summary>
	/// Touch input never moves the character.
	/// </summary>
	private void TouchMoveInput(float moveMulti, bool sprinting, out bool moved) {
		moved = false;
	}

	/// <summary>
	/// Steps toward seekPos each call and advances pathIndex once within 0.15 in 3D or 0.1
	/// horizontally, comparing squared lengths. For example, 0.12 horizontally but 0.5 below gives
	/// 0.2644 and 0.0144, so it keeps going; at 0.09 horizontally, 0.0081 falls under 0.01 and it
	/// advances.
	/// </summary>
	private void FollowPath(float moveMulti, bool sprinting, out bool moved) {
		moved = false;

		// Looking at a point at the character's own height keeps it from tilting toward a higher
		// or lower waypoint.
		_transform.LookAt(new Vector3(seekPos.x, _transform.position.y, seekPos.z));
		_transform.Translate(_transform.forward * moveMulti * Time.deltaTime, Space.World);

		distMag = (seekPos - _transform.position).sqrMagnitude;

		float pY = seekPos.x - _transform.position.x;
		float pX = seekPos.z - _transform.position.z;

		float distanceToCheck = new Vector3(pY, 0, pX).sqrMagnitude;

		float rotationDist = 0.15f * 0.15f;
		float posDist = 0.1f * 0.1f;

		if(distMag < rotationDist || distanceToCheck < posDist){
			pathIndex++;

			// Past the last index, pathfinding switches off and moved is false, so path is never
			// read out of range.
			if(pathIndex > pathLength-1){
				usingPathfinding = false;
				moved = false;
			}else{
				seekPos = path[pathIndex];
				moved = true;
			}
		}else{
			moved = true;
		}
	}


	/// <summary>
	/// Offline, the position copies at once; online, it waits in a coroutine first.
	/// </summary>
	public void TeleportToPlayer(CharController c) {

		if (!NM.inst.isOnlineGame) {
			_transform.position = c._transform.position;
		} else {
			StartCoroutine(WaitAndTeleport(c));
		}
	}
	
	/// <summary>
	/// Unless a zone transition is under way, collisions are turned off on other clients by RPC
	/// first. The target's position is read after the 0.5 second wait, so the latest position is
	/// used.
	/// </summary>
	private IEnumerator WaitAndTeleport(CharController c) {
		
		//If we are in an online game that is not transitioning to a new zone, then stop the collisions and wait 0.5s before teleporting
		if (NM.inst.isOnlineGame && !NM.inst.inTransition) {
			_pview.RPC ("Network_ToggleCharacterCollisions", PhotonTargets.Others, false);
		}

		yield return new WaitForSeconds (0.5f);

		_transform.position = c._transform.position;
	}


	/// <summary>
	/// External cycle requests take precedence and are cleared on read, so each fires once; left is
	/// checked before right.
	/// </summary>
	public Navigation GetSpectatorCycleInput() {
        if (externalCycleSpectateLeft) {
			externalCycleSpectateLeft = false;
			return Navigation.Left;
		}
		
		if (externalCycleSpectateRight) {
			externalCycleSpectateRight = false;
			return Navigation.Right;
		}

		if (rpgCharacter.inputMode == InputMode.Controller) {
			// Navigation fires on button release, not on press.
			if (IC.inst.GetInputUp(rpgCharacter.controllerID, GamePadInput.RB)) {
				return Navigation.Right;
			}

			if (IC.inst.GetInputUp(rpgCharacter.controllerID, GamePadInput.LB)) {
				return Navigation.Left;
			}
		} else if (rpgCharacter.inputMode == InputMode.Mouse) {
			if (IC.inst.GetKeyUp(KBAction.MoveLeft)) {
				return Navigation.Left;
			}

			if (IC.inst.GetKeyUp(KBAction.MoveRight)) {
				return Navigation.Right;
			}
		}
		
		return Navigation.None;
	}


	/// <summary>
	/// Returns false while carrying, in water, attacking, Webbed, or before the blockSprint time.
	/// TriggerJump relies on this to allow jumps that are not guided.
	/// </summary>
	public bool GetSprintInput() {
		if (carryingObject || inWater || attacking || HasEffect(EffectType.Webbed)) {
			return false;
		}

		if (blockSprint > Time.time) {
			return false;
		}

		if (rpgCharacter.inputMode == InputMode.Controller) {
			return IC.inst.GetRightTrigger(rpgCharacter.controllerID) > 0;
		} else if (rpgCharacter.inputMode == InputMode.Mouse) {
			return IC.inst.GetKey(KBAction.Sprint);
		}
		
		return false;
	}

	/// <summary>
	/// Reads the same left trigger or Block key as GetBlockInput. The only difference is that it
	/// also returns false for CombatType.Dumb.
	/// </summary>
	public bool GetAimInput() {
		
		if (GM.inst.state == GameState.Menu) {
			return false;
		}

		if (!isGrounded) {
			return false;
		}

		if(combatType == CombatType.Dumb) {
			return false;
		}
		
		if (rpgCharacter.inputMode == InputMode.Controller) {
			return IC.inst.GetLeftTrigger(rpgCharacter.controllerID) > 0;
		} else if (rpgCharacter.inputMode == InputMode.Mouse) {
			return IC.inst.GetKey(KBAction.Block);
		}
		
		return false;
	}

	/// <summary>
	/// Returns false in menus and while airborne, before checking the device.
	/// </summary>
	public bool GetBlockInput() {
		
		if (GM.inst.state == GameState.Menu) {
			return false;
		}

		if (!isGrounded) {
			return false;
		}
		
		if (rpgCharacter.inputMode == InputMode.Controller) {
			return IC.inst.GetLeftTrigger(rpgCharacter.controllerID) > 0;
		} else if (rpgCharacter.inputMode == InputMode.Mouse) {
			return IC.inst.GetKey(KBAction.Block);
		}
		
		return false;
	}
}
