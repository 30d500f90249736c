using UnityEngine;

public partial class CharController : MonoBehaviour {

	/// <summary>
	/// Starts a jump off fromTile only when the character is moving away from its center, is more
	/// than 0.41 from it, is past the jump cooldown and has nothing within 0.8 ahead. A tile with
	/// _blockJump set never starts a jump.
	/// </summary>
	private void TriggerJump(Tile fromTile) {
		//If we're trying to move from a tile which we cant jump from, return
		if (fromTile._blockJump) {
			return;
		}

		//this distance is how distant the character is from the current tile, directionally
		Vector3 relativeTileDistance = _transform.position - fromTile._centerTop;

		//--- This segment of logic uses the fromTile._centerTop to calculate the distance the character is ---
		//---- from the current tile in a particular direction, and based on that, establishes a tileMovementState ----
		if (relativeTileDistance.magnitude > tileDistanceDelta.magnitude) {
			// tileDistanceDelta holds last call's offset, so comparing magnitudes tells whether
			// the character is drifting away from or back toward the tile between frames.
			tileMovementState = TileMovementState.Away;
		} else if (relativeTileDistance == tileDistanceDelta) {
			tileMovementState = TileMovementState.None;
		} else {
			tileMovementState = TileMovementState.Towards;
		}

		// This must be stored after the comparison above, or the next call would compare against
		// the wrong frame.
		tileDistanceDelta = relativeTileDistance;

		//--- ---
		distanceFromCurrentTile = Vector3.Distance (_transform.position, fromTile._centerTop);

		//--- This segment calculates the current input for the character, pushes it through the cameras forward vector ---
		//---- so that we are able to get inputs in the correct direction no matter where the camera is pointing. After ----
		//----- the diagonal rotation is calculated, the target is fromTile._centerTop + a Vector3 direction. ----
		Vector3 xDir = CameraManager.inst.cameraRotate[rpgCharacter.cameraID].right * currentInput.x;
		Vector3 yDir = CameraManager.inst.cameraRotate[rpgCharacter.cameraID].forward * currentInput.y;

		// Flattening both axes keeps camera pitch from tilting the jump direction, so only the yaw
		// of the camera counts.
		xDir.y = 0;
		yDir.y = 0;

		Vector3 newDir = (xDir + yDir).normalized;

		// LookRotation of a zero vector is undefined, so with no stick or key input targetNull
		// keeps its previous facing.
		if (newDir != Vector3.zero) {
			targetNull.rotation = Quaternion.LookRotation (newDir);
		}

		int dRot = GetDiagonalRotation (targetNull);

		Vector3 jumpTargetPos = Vector3.zero;
		Vector3 sideVector = Vector3.zero;


		bool diagonal = false;
		// The eight octants map to unit steps on the world grid, for example dRot 1 gives (1,0,1).
		// Diagonal steps are not normalized, so they reach about 1.41 instead of 1.
		if (dRot == 0) {
			sideVector = (Vector3.forward);
		} else if (dRot == 1) {
			sideVector = (Vector3.forward + Vector3.right);
			diagonal = true;
		} else if (dRot == 2) {
			sideVector = (Vector3.right);
		} else if (dRot == 3) {
			sideVector = (Vector3.right - Vector3.forward);
			diagonal = true;
		} else if (dRot == 4) {
			sideVector = (-Vector3.forward);
		} else if (dRot == 5) {
			sideVector = (-Vector3.forward - Vector3.right);
			diagonal = true;
		} else if (dRot == 6) {
			sideVector = (-Vector3.right);
		} else if (dRot == 7) {
			sideVector = (-Vector3.right + Vector3.forward);
			diagonal = true;
		}

		jumpTargetPos = fromTile._centerTop + sideVector;

		// targetNull is moved onto the tile center so that the later LookAt and forward probe are
		// measured from the tile, not from the character.
		targetNull.position = fromTile._centerTop;

		//distance from our position to the target position
		float currentDistance = Vector3.Distance (_transform.position, jumpTargetPos);
		RaycastHit ray;

		bool collisionCheck = Physics.Raycast(_collider.bounds.center, _transform.forward, out ray, 0.8f, jumpRaycastLayerMask);

		//this is all of the logic which cancels a jump if it occurs toward a wall or while one is flying through the air
		if (collisionCheck == false) {
			// The jump fires only once the character is within 80% of the center-to-target
			// distance from the target. For a straight step of 1 that means closer than 0.8 to the
			// neighbouring target point.
			if (distanceFromCurrentTile > 0.41f && Time.time > nextJump && tileMovementState == TileMovementState.Away && currentDistance < Vector3.Distance(fromTile._centerTop, jumpTargetPos) * 0.8f){
				if (fromTile._Type == TileType.Level || fromTile._Type == TileType.Bridge) {

					Tile maybe = null;
					float _dist = Vector3.Distance (_transform.position, fromTile._centerTop);
					// shortWallCast probes ahead by the distance still left to 2.3 from the tile center.
					// Standing 0.5 off center, it probes 1.8 ahead.
					Vector3 shortWallCast = _transform.position + _transform.forward * (2.3f - _dist);	//the shorter wallcast
					Vector3 longWallCast = _transform.position + _transform.forward * (2.3f); 			//the longer wallcast

					Debug.DrawRay (shortWallCast + Vector3.up * 0.7f, -Vector3.up * 2, Color.blue, 0.1f, false);
					Debug.DrawRay (longWallCast + Vector3.up * 0.5f, -Vector3.up * 2, Color.green, 0.1f, false);
					RaycastHit[] hits = Physics.SphereCastAll (shortWallCast + Vector3.up * 0.7f, 0.2f, -Vector3.up, 2, jumpRaycastLayerMask);
					if (hits.Length > 0) {
						float _cur = 999;
						Tile t = null;
						for (int i = 0; i < hits.Length; i++) {	//shorter wall cast check
							t = hits [i].collider.GetComponent<Tile> ();
							if (t != null) {
								//If the first wall cast hits a tile..
								if (t._Type == TileType.Level || t._Type == TileType.Bridge) {
									// A tile whose top is more than half a unit above the
									// character's feet is treated as out of reach for a guided
									// jump.
									if (hits [i].collider.bounds.max.y < _transform.position.y + .5f) {
										float td = Vector3.Distance (t._centerTop, _transform.position);
										// When several tiles are hit, the one whose top center is
										// closest to the character is used.
										if (td < _cur) {
											_cur = td;
											maybe = t;
										}
									}
								}
							}
						}
					}

					//activates if maybe is not equal to null, it means the shorter cast successfully hit a tile.
					if (maybe != null) {
						targetNull.LookAt (maybe._centerTop);
					} else {
						targetNull.LookAt (shortWallCast);
					}

					hits = Physics.SphereCastAll (targetNull.position + targetNull.forward * 1.2f + Vector3.up * 1.5f, 0.1f, -Vector3.up, 2, jumpRaycastLayerMask);

					Debug.DrawLine (targetNull.position + targetNull.forward*1.2f + Vector3.up * 1, targetNull.position + targetNull.forward*1.2f + Vector3.up * -1, Color.red, 0.1f, false);

					//do additional checks on every hit object to see what it is - if its a "wall" or a "cliff" then we hit something and cancel the jump
					bool canJump = true;
					if (hits.Length > 0) {
						for(int i = 0; i < hits.Length; i++) {	//longer wall cast check
							GameObject hitOb = hits [i].collider.gameObject;
							if (canJump) {
								// Any object whose name contains "Level" or "Step" in front of
								// targetNull cancels the jump, so these rely on scene object
								// naming.
								if (hitOb.name.Contains ("Level") || hitOb.name.Contains ("Step")) {
									canJump = false;
								}
							}
						}
					}

					if (canJump) {
						if (maybe != null) {
							//this logic enables the character to make guided jumps onto conspicuous elevated/stepped areas
							_transform.rotation = targetNull.rotation;
							_transform.localEulerAngles = new Vector3(0, _transform.localEulerAngles.y, _transform.localEulerAngles.z);
							this.jumpTargetPos = maybe._centerTop;
							guidedJump = true;

							var angle = Vector3.Angle (maybe._centerTop - fromTile._centerTop, fromTile._transform.forward);
							// A guided jump counts as diagonal unless its direction lines up with
							// the source tile's forward axis at 0, 90 or 180 degrees.
							diagonal = !Mathf.Approximately (angle, 0) && !Mathf.Approximately (angle, 90) && !Mathf.Approximately (angle, 180);
						} else {
							guidedJump = false;
							this.jumpTargetPos = jumpTargetPos;
						}
						//when we complete a jump, it either ends up being a shorter jump, a jump which we push forward while in the air, or a guided jump - those are the three situations - this is where we determine some variable heights for control between them
						float jumpBoost = 3;
						float farJump = 2;
						bool pushed = false;
						if (guidedJump) {
							if (diagonal) {
								jumpBoost = 4.5f;
							} else if (!diagonal && jumpTargetPos.y > this.jumpTargetPos.y) {
								jumpBoost = 2.5f;
							}

							//if we press the jump on the edge of a tile while pushing toward another on a higher level
							//essentially this lets us push ourself while we are in the air - we get 2 different jump heights out of this logic, and then when we are being pushed the push is doubled
							if (jumpTargetPos.y < this.jumpTargetPos.y) {
								jumpBoost = diagonal ? 4.25f : 4.0f;
								farJump = 1.5f;
								guidedJump = false;
								pushed = true;
							}
						} else if (jumpTargetPos.y < this.jumpTargetPos.y) {
							jumpBoost = 3.5f;
						}

						//continue to early out if we don't do a guided jump, or are pushing ourself
						if (!guidedJump && !GetSprintInput() && !pushed) {
							return;
						}

						//let's finally jump

						jumpStartTime = Time.time;

						// Velocity is cleared first so the impulse sets the jump arc no matter how
						// fast the character was moving.
						_rigidbody.velocity = Vector3.zero;
						_rigidbody.AddForce(_transform.forward * farJump + Vector3.up * jumpBoost, ForceMode.Impulse);

						// The 0.3 second cooldown stops the same edge from starting a second jump
						// on the next frames.
						nextJump = Time.time + 0.3f;

						if (!carryingObject) {
							//straight guided jumps use the short jump animation, all others the long one
							if (guidedJump && !diagonal) {
								_animator.Play (anim_JumpShort, 0, 0);
							} else {
								_animator.Play (anim_JumpLong, 0, 0);
							}
							SoundManager.inst.PlaySFXat (SFX.Jump, _transform.position);
						}
						
						isGrounded = false;
						jumping = true;

						if (!guidedJump) {
							actualMidAirDampener = 1;
						}
					}
				} else {
				}
			}
		}
	}
	
	private void FinishJump () {
		float timeSinceStart = Time.time - jumpStartTime;

		// Landing is ignored until 0.1 seconds after the jump starts, so
		// contacts during take-off don't end the jump.
		if (timeSinceStart < 0.1f) {
			return;
		}

		if (isGrounded) {
			actualMidAirDampener = 1;
		} else {
			_collider.material = nonGroundedPhysicsMaterial;
			actualMidAirDampener = 0;
		}
		
		currentCollider = null;

		// Only airtimes over 0.6 seconds play the landing animation; shorter hops blend back to
		// idle.
		if (timeSinceStart >0.6f) {
			_animator.Play (anim_JumpLand, 0, 0);
		} else {
			_animator.CrossFade (anim_Idle, 0.2f);
		}

		// Resetting the start time keeps the timer check above from calling this landing twice in
		// a row.
		jumpStartTime = Time.time;

		guidedJump = false;
		jumping = false;

		_rigidbody.velocity = Vector3.zero;

		actualMoveSpeed = minMoveSpeed * 0.1f;

		SoundManager.inst.PlaySFXat (SFX.Land, _transform.position);
	}
	
	public int GetDiagonalRotation(Transform t = null) {
		// Yaw is rounded to whole degrees before bucketing into eight 45 degree sectors, with 0
		// meaning forward and each step turning 45 degrees clockwise. An angle from 292.5 to 337.5
		// falls through to 7.
		float rot = Mathf.Round (t == null ? _transform.localEulerAngles.y : t.localEulerAngles.y);

		if (rot < 22.5f || rot > 337.5f) {
			return 0;
		} else if (rot >= 22.5f && rot < 67.5f) {
			return 1;
		} else if (rot >= 67.5f && rot < 112.5f) {
			return 2;
		} else if (rot >= 112.5f && rot < 157.5f) {
			return 3;
		} else if (rot >= 157.5f && rot < 202.5f) {
			return 4;
		} else if (rot >= 202.5f && rot < 247.5f) {
			return 5;
		} else if (rot >= 247.5f && rot < 292.5f) {
			return 6;
		}

		return 7;
	}

	/// <summary>
	/// Returns only the even sector numbers of GetDiagonalRotation, one for each 90 degree
	/// quadrant, so both can be compared directly.
	/// </summary>
	public int GetRotation() {
		float rot = Mathf.Round (_transform.localEulerAngles.y);
		if (rot < 45 || rot > 315) {
			return 0;
		} else if (rot >= 45 && rot < 135) {
			return 2;
		} else if (rot >= 135 && rot < 225) {
			return 4;
		} else {
			return 6;
		}
	}
	
	public void OnFall() {
		if (currentTile != null) {
		}
	}
	#region COIN PICKUPS
	
	/// <summary>
	/// The gold value goes to rpgCharacter before the pickup message shows. Without an
	/// rpgCharacter, nothing happens.
	/// </summary>
	public void AwardGold(uint val) {
		if (rpgCharacter != null) {
			rpgCharacter.EarnGold (val);
			UIPlayerInfo.inst (0).AddInfo (string.Format ("[ffc900]YOU PICKED UP {0} GOLD", val));
		}
	}
	#endregion
	#region RINGS
	public void AddNewRing() {
		
		// The ring is equipped only when the timed item slot is empty; otherwise it goes into the
		// backpack.
		TimedItem _ring = Item.GetNewRing();
		Debug.Log("Ring: " + _ring.itemName);
		
		if (currentTimedItem == null) {
			
			rpgCharacter.SetEquippedItem(EquipmentSlot.TimedItem, _ring);
			
			Debug.Log ("Updating visuals from ring");
			UpdateWeaponVisuals();
			
		} else {
			if (!rpgCharacter.backpack.AddItemToContainer(_ring)) {
				Debug.LogWarning("Ring can't be added to the inventory, there's no space! Dunno what to do here, I'll just put a Debug Error :)");
			} else {
				Debug.Log ("This shouldnt happen");
			}
		}
		
	}
	#endregion
	
	#region ACTION FUNCTIONS	
	
	public void CancelAttack() {
		
		_rigidbody.velocity = Vector3.zero;
		
		ToggleWeaponTrail(0, true);
		
		OnAttackEnd("Attack3");
		
		blockInput = false;
		attacking = false;
		canAttack = true;
		_animator.Play (anim_Idle);
		resetTrails = true;

	}
	
	#endregion				
	
	[RPC]
	public void Network_Teleport(float x, float y, float z) {
		if(_transform != null) {
			_transform.position = new Vector3(x, y, z);
		}
	}
}
