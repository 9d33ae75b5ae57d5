using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace AMG {
    public class PlayerBall
	{
        #region Public
        public PlayerBall(AvatarMazeGame game)
		{
			ClearAvatarData();

			// Keep a reference to the Game object
			m_Game = game;

			// Initialize the speed of the player
			m_CurSpeed = 0;

			// Reset the player to the beginning of the maze
			ResetPosition();
		}

		public void ClearAvatarData()
		{
			// The renderer holds graphics resources, so it is disposed before the reference is
			// dropped.
			if (avatarRenderer != null)
			{
				avatarRenderer.Dispose();
				avatarRenderer = null;
			}

			blendedAnimation = null;
			avatarDescription = null;
		}

		public void ForceToWalkingX()
		{
			blendedAnimation.PlayX(WalkAnim);
		}

		public void LoadAvatar(Gamer gamer, ContentManager content)
		{
			// Loading the description is asynchronous. The renderer stays null until
			// OnAvatarLoaded runs, and DrawAvatar skips the avatar until then.
			AvatarDescription.BeginGetFromGamer(
				gamer, OnAvatarLoaded, null);

			animations = new IAvatarAnimation[7];
			animations[0] = new AvatarAnimation(AvatarAnimationPreset.Stand0);
			animations[1] = new AvatarAnimation(AvatarAnimationPreset.Celebrate);
			animations[2] = new AvatarAnimation(AvatarAnimationPreset.Clap);
			animations[3] = new AvatarAnimation(AvatarAnimationPreset.Wave);

			// Load the custom animation
			CustomAvatarAnimation.CustomAvatarAnimationData data;

			data = content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>(
                "Animations/Run");

			animations[4] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(data.Name,
				data.Length, data.Keyframes, data.ExpressionKeyframes);

			data = content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>(
                "Animations/PickUp");

			animations[5] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(data.Name,
				data.Length, data.Keyframes, data.ExpressionKeyframes);

			data = content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>(
                "Animations/Walk");

			animations[6] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(data.Name,
				data.Length, data.Keyframes, data.ExpressionKeyframes);

			blendedAnimation = new AvatarBlendedAnimation(IdleAnim);

			// create the buffers once
            worldBones = new List<Matrix>(BoneCount);
            // The list is filled to the bone count so BonesToWorldSpace can assign by index.
            for(int i=0; i<BoneCount; i++)
            {
                worldBones.Add(Matrix.Identity);
            }

			// Load the compass model
			m_CompassModel = content.Load<Model>("compass");
			m_CompassTexture = content.Load<Texture2D>("Textures/compass");
		}

		public void HideCompasses()
		{
			
		}

		public void DrawAvatar()
		{
			if (avatarRenderer != null)
			{
                avatarRenderer.World = MyMatrix;
				avatarRenderer.Projection = AvatarMazeGame.Camera.Projection;
				avatarRenderer.View = AvatarMazeGame.Camera.View;

				avatarRenderer.Draw(blendedAnimation);
			}
			
			if (m_ShouldDrawHeartCompass)
				m_Game.DrawModel(m_CompassModel, MyHeartCompassMatrix, m_CompassTexture, Color.Red, false);
			
			if (m_ShouldDrawStarCompass)
				m_Game.DrawModel(m_CompassModel, MyStarCompassMatrix, m_CompassTexture, Color.Yellow, false);
		}
		#endregion
		
		#region Properties

		/// <summary>
		/// Indices match the order in which LoadAvatar fills the array; reordering it there changes
		/// which animation each name plays.
		/// </summary>
		private IAvatarAnimation IdleAnim { get { return animations[0]; } }
		private IAvatarAnimation CelebrateAnim { get { return animations[1]; } }
		private IAvatarAnimation ClapAnim { get { return animations[2]; } }
		private IAvatarAnimation WaveAnim { get { return animations[3]; } }
		private IAvatarAnimation RunAnim { get { return animations[4]; } }
		private IAvatarAnimation PickUpAnim { get { return animations[5]; } }
		private IAvatarAnimation WalkAnim { get { return animations[6]; } }

		void OnAvatarLoaded(IAsyncResult result)
		{
			avatarDescription = AvatarDescription.EndGetFromGamer(result);

			// An invalid description, such as one for a gamer with no avatar, is replaced with a
			// random one so a renderer always exists.
			if (!avatarDescription.IsValid)
			{
				avatarDescription = AvatarDescription.CreateRandom();
			}

			avatarRenderer = new AvatarRenderer(avatarDescription);
		}

		public Vector3 Forward
		{
			get { return m_Forward; }
			set { m_Forward = value; }
		}
		
		public float SpeedBoost
		{
			get
			{
				switch (SpeedBoostLevel)
				{
					// The speed multiplier ranges from 1 at level 1 to 2.75 at level 10. Levels
					// outside 1–10 fall back to the base value.
					case 1: 	return baseSpeed;
					case 2: 	return baseSpeed + 0.25f;
					case 3: 	return baseSpeed + 0.5f;
					case 4: 	return baseSpeed + 0.75f;
					case 5: 	return baseSpeed + 0.85f;
					case 6: 	return baseSpeed + 1f;
					case 7: 	return baseSpeed + 1.25f;
					case 8: 	return baseSpeed + 1.35f;
					case 9: 	return baseSpeed + 1.5f;
					case 10:	return baseSpeed + 1.75f;
					default: 	return baseSpeed;
				}
			}
		}
		
		public float MagnetRadius
		{
			get
			{
				switch (MagnetLevel)
				{
					case 1:		return baseMagnetRadius;
					case 2:		return baseMagnetRadius + 20;
					case 3:		return baseMagnetRadius + 50;
					case 4:		return baseMagnetRadius + 95;
					case 5:		return baseMagnetRadius + 140;
					case 6:		return baseMagnetRadius + 190;
					case 7:		return baseMagnetRadius + 250;
					case 8:		return baseMagnetRadius + 320;
					case 9:		return baseMagnetRadius + 420;
					case 10:	return baseMagnetRadius + 570;
					// Levels outside 1–10 fall back to the base radius. At level 10 the radius is
					// 30 + 570 = 600.
					default:	return baseMagnetRadius;
				}
			}
		}

		public Matrix MyMatrix
		{
			get
			{
				return 
					Matrix.CreateScale(m_Scale) *
					Matrix.CreateWorld(Position,
									   Forward,
									   Vector3.Up);
			}
		}

		private Matrix MyHeartCompassMatrix
		{
			get
			{
				return
					Matrix.CreateScale(m_Scale) *
					Matrix.CreateWorld(Position,
									   Vector3.Normalize(m_Game.CurrentLevel.GoalPosition - Position),
									   new Vector3(0, 1, 0));
			}
		}

		private Matrix MyStarCompassMatrix
		{
			get
			{
				return
					Matrix.CreateScale(m_Scale * 1.1f) *
					Matrix.CreateWorld(Position,
									   Vector3.Normalize(m_Game.CurrentLevel.StarPosition - Position),
									   new Vector3(0, 1, 0));
			}
		}

		public Vector3 Position
		{
			get { return m_Position; }
			set { m_Position = value; }
		}
		
		public Vector3 NextPosition
		{
			get { return m_NextPosition; }
			set { m_NextPosition = value; }
		}
		
		/// <summary>
		/// Returns the entry written three Move calls ago. With m_CurPrevPos = 1, the index is 1 -
		/// 3 + 4 = 2.
		/// </summary>
		public Vector3 PrevPos
		{
			get
			{
				int prevIndex = m_CurPrevPos - 3;

				if (prevIndex < 0)
					prevIndex += 4;

				return m_PrevPos[prevIndex];
			}
		}
		
		public MazeObject HeldItem
		{
			get { return m_HeldItem; }
			set
			{
				// Are we already holding something?
				if (m_HeldItem != null)
				{
					// Adjust the position of the previous item
					// so it doesn't get dropped there
					if (value != null)
						m_HeldItem.Position = value.Position;


					m_HeldItem.NotifyBeingDropped();
				}
				m_HeldItem = value;
			}
		}

		public bool UnlockedItem(string item)
		{
			// Throws if the name was not registered by InitializeItems or ApplyItem.
			return m_ItemsOwned[item];
		}
		
		public float Radius
		{
			get { return m_Radius; }
		}
		
		public int Coins
		{
			get { return m_Coins; }
			set { m_Coins = value; }
		}
		
		public void AddCoin(int amount)
		{
			// W-Coins grant an increase to the amount of coin count received
			int coinsToGive = m_Game.Player.UnlockedItem("W-Coins") ? amount * 2 : amount;

			// Coins are capped at 9999 after any W-Coins doubling.
			m_Coins = Math.Min(m_Coins + coinsToGive, AvatarMazeGame.COIN_MAX);
		}
		
		public void PlayVictoryAnimX()
		{
			blendedAnimation.PlayX(CelebrateAnim);
		}
		
		public void PlayRunAnimX()
		{
			blendedAnimation.PlayX(RunAnim);
		}
		
		public void Stop()
		{
			// Stops motion
			m_CurSpeed = 0;
			// Setting the next position to the current one stops a pending ApplyMovement from
			// moving the player.
			m_NextPosition = m_Position;
		}
		
		public void InitializeItems(ShopItem[] items)
		{
			// The owned table is rebuilt from the shop list. Duplicate names throw on Add.
			m_ItemsOwned = new Dictionary<string, bool>();
			foreach (ShopItem item in items)
				m_ItemsOwned.Add(item.m_Name, item.m_Purchased);
		}
		
		public void ApplyItem(ShopItem item)
		{
			// Step up the ability level but max out at 10 of each
			if (item.m_Name == "Speed Boost")
				SpeedBoostLevel = Math.Min(SpeedBoostLevel + 1, AvatarMazeGame.MAX_ITEM_LEVEL);
			else if (item.m_Name == "Red Suit")
				MagnetLevel = Math.Min(MagnetLevel + 1, AvatarMazeGame.MAX_ITEM_LEVEL);

			m_ItemsOwned[item.m_Name] = true;
		}
		
		public void ResetPosition()
		{
			// Resets position and velocity to starting values
			m_Position = new Vector3(0, 0, 0);
			m_NextPosition = m_Position;
			m_PrevPos[0] = m_Position;
			m_PrevPos[1] = m_Position;
			m_PrevPos[2] = m_Position;
			m_PrevPos[3] = m_Position;
			// Update compares against this value, so the next frame starts in the idle animation.
			m_PosLastFrame = Position;
		}
		
		static float m_Scale = 50;
		
		public void Update(GameTime gameTime)
		{
			// The compasses are shown only on frames where the conditions below hold.
			m_ShouldDrawHeartCompass = false;
			m_ShouldDrawStarCompass = false;
			
			// If opposing motion scale is still active, gradually decrease value
			if (m_OpposingForceScale > 0)
				m_OpposingForceScale = Math.Max(m_OpposingForceScale - 20.0f * (float)gameTime.ElapsedGameTime.TotalSeconds, 0f);
			
			if (!m_Game.IsCredits && !m_Game.m_IsEndingSequence)
			{
				// Update the animations
				if (m_PosLastFrame != Position)
					blendedAnimation.PlayX(RunAnim);
				else
					blendedAnimation.PlayX(IdleAnim);
					
				if (m_Game.CurrentLevel.Name != "Title" && !m_Game.AwaitingLevelExit
					 && AvatarMazeGame.m_Controller.Y.IsHeld())
				{
					if (UnlockedItem("Yellow Suit"))
						m_ShouldDrawHeartCompass = true;
						
					// A zero star position is treated as the level having no star.
					if (UnlockedItem("Earth Suit") && m_Game.CurrentLevel.StarPosition != Vector3.Zero)
						m_ShouldDrawStarCompass = true;
				}
			}	

			// Update animations
			if (avatarRenderer != null && avatarRenderer.State == AvatarRendererState.Ready)
				blendedAnimation.Update(gameTime.ElapsedGameTime, true);

			m_PosLastFrame = Position;
		}

		public Matrix HandMatrix
		{
			get
			{
				// Needs a loaded renderer, since it reads its bind pose and parent bones.
				BonesToWorldSpace(avatarRenderer, blendedAnimation, worldBones);
                return Matrix.CreateScale(1 / 60f) *
                    Matrix.CreateRotationY(MathHelper.ToRadians(-90)) *
                    worldBones[RightHandBone];
            }
		}
        private static void BonesToWorldSpace(AvatarRenderer renderer, IAvatarAnimation animation, List<Matrix> boneToUpdate)
        {
            IList<Matrix> bindPose = renderer.BindPose;
            IList<Matrix> boneTransforms = animation.BoneTransforms;
            IList<int> parentBones = renderer.ParentBones;

            // Parents must come before their children in the bone order, because each bone reads
            // its parent's already-updated world matrix.
            for (int i = 0; i < BoneCount; i++)
            {
                Matrix parent;
                if (parentBones[i] != NoParentBone)
                {
                    parent = boneToUpdate[parentBones[i]];
                }
                else
                {
                    parent = renderer.World;
                }

                boneToUpdate[i] = Matrix.Multiply(Matrix.Multiply(boneTransforms[i], bindPose[i]), parent);
            }
        }
		#endregion
		
		#region Members
		
		// Movement speed, in units per second
		const float baseSpeed = 1;
		const float m_Velocity = 4;

		// The magnet radius before any upgrade
		const float baseMagnetRadius = 30;
		
		// The maximum amount in which the blob will turn (in Radians)
		const float m_TurnSpeed = 0.025f;
		
		// The radius of the blob
		const float m_Radius = 12;
		
		// How fast the camera zooms
		const float m_ZoomPerSecond = 0.5f;

		// Avatar skeleton layout
		const int BoneCount = 71;
		const int RightHandBone = 36;
		const int NoParentBone = -1;
		
		AvatarDescription avatarDescription;
		AvatarRenderer avatarRenderer;
		
		AvatarBlendedAnimation blendedAnimation;
		
		IAvatarAnimation[] animations;
		
        Model m_CompassModel;
        Texture2D m_CompassTexture;
        
        bool m_ShouldDrawHeartCompass;
        bool m_ShouldDrawStarCompass;
        
		MazeObject m_HeldItem;

		// Values for how the opposing force works
		float m_OpposingForceScale;
		Vector3 m_OpposingForce = Vector3.Zero;
		
		// Which direction the player is facing
		Vector3 m_Forward = Vector3.Forward;
		
		
		float m_CurSpeed;
		float m_CurSpeedTarget;
		Vector3 m_Position;
		
		// The next position the player is attempting to move toward
		Vector3 m_NextPosition;
		
		// The previous four player positions
		// Used for drawing the trail that follows the player
        Vector3[] m_PrevPos = new Vector3[4];
		int m_CurPrevPos;
		
		// The level the player's on
		AvatarMazeGame m_Game;
		
		int m_Coins;

        public int SpeedBoostLevel = 1;
        public int MagnetLevel = 1;		
		Dictionary<string, bool> m_ItemsOwned = new Dictionary<string, bool>();
		
		// This variable is used so that the player won't move if they collided with a wall
		// until they're given new direction
		bool m_StopThisFrame = true;

		// The position the player had during the previous update
		Vector3 m_PosLastFrame = Vector3.Zero;

        List<Matrix> worldBones;
        #endregion

        public void Bounce(float force)
		{
			// The direction is captured now, so turning afterwards does not change the push
			// direction.
			m_OpposingForce = Vector3.Negate(m_Forward);
			m_OpposingForceScale = force;
        }

        public void Bounce()
		{
			// Prevent the player from moving any further in their current direction
			Stop();
			m_StopThisFrame = true;
		}
		
		bool WillCollide(HeightMapInfo heightMapInfo, Vector3 newPos)
		{
			if (heightMapInfo.GetHeight(newPos) != 0)
				return true;
			else if (heightMapInfo.GetHeight(newPos) != 0)
				return true;
			else if (heightMapInfo.GetHeight(newPos) != 0)
				return true;
			else
				return false;
		}

		public void ApplyMovement()
		{
			// Movement is skipped for exactly one call after a Bounce() or at start-up, then
			// allowed again.
			if (!m_StopThisFrame)
				m_Position = m_NextPosition;

			m_StopThisFrame = false;
		}

        public void HandleInput(HeightMapInfo heightMapInfo, GameTime gameTime)
        {
            EldaZa.Controller GP = AvatarMazeGame.m_Controller;

            Vector3 movement = Vector3.Zero;
            movement.Z = -GP.LStick.Y;
            movement.X = GP.LStick.X;
            
            // The stick components are summed as |X| + |Z|. A full diagonal such as (0.8, 0.8)
            // gives 1.6, so both components are scaled by 0.9 to (0.72, 0.72).
            float total = Math.Abs(movement.X) + Math.Abs(movement.Z);
            if (total > 1)
            {
                movement.X = movement.X * .9f;
                movement.Z = movement.Z * .9f;
            }

            Move(heightMapInfo, movement, false);

            //If right stick modified or left/right triggers held, grandly zooms camera in/out.
            if (GP.RStick.HasValue || GP.RT.IsHeld() || GP.LT.IsHeld())
            {
                float value;
                if (GP.RT.IsHeld()) value = -GP.RT.Value();
                else if (GP.LT.IsHeld()) value = GP.LT.Value();
                else value = -GP.RStick.Y;

                // The zoom step is scaled by frame time. With a full trigger at 60 fps, this gives
                // 1 * 0.5 / 60 ≈ 0.0083 per frame. RT takes priority over LT, and LT over the
                // right stick.
                m_Game.ZoomCamera(value * (m_ZoomPerSecond * (float)(gameTime.ElapsedGameTime.TotalSeconds)));
            }
        }
		
        public void Move(HeightMapInfo heightMapInfo, Vector3 movement, bool ignoreSpeedBoost)
		{
			// Put our position in our trail
			m_PrevPos[m_CurPrevPos] = m_Position;

			// Advance the current trail position
			++m_CurPrevPos;
			if (m_CurPrevPos >= m_PrevPos.Length) m_CurPrevPos = 0;

			// With ignoreSpeedBoost false, the speed is 4 times SpeedBoost. At level 10, that is 4
			// * 2.75 = 11 units per Move call, since no frame time is applied.
			float speed = m_Velocity;
			if (!ignoreSpeedBoost)
				speed *= SpeedBoost;

			// If we are given a proper input...
			if (movement.Length() > 0.1f)
			{
				// Set our target speed
				m_CurSpeedTarget = movement.Length() * speed;

				m_CurSpeed = m_CurSpeedTarget ;

				// Set our forward direction
				m_Forward = Vector3.Normalize(movement);
			}
			else
			{
				m_CurSpeedTarget = 0;
				m_CurSpeed = m_CurSpeedTarget;
			}


			// Turn that into movement
			Vector3 localVelocity = m_Forward * m_CurSpeed;


			// Apply opposing force
			localVelocity += m_OpposingForce * m_OpposingForceScale;
			
			// Save the movement
			movement = localVelocity;


			// Move the player forward
			Vector3 oldPos = m_Position;
			Vector3 newPos = m_Position + localVelocity;
			bool moveFound = false;
			
			for (int i = 0; i < 3; ++i)
			{
				// Validate new pos on the X axis
				Vector3 dV;
				// The probe reaches the full radius on the positive side but only radius minus 6
				// on the negative side, so the collision box is not centred on the position.
				dV = new Vector3((movement.X > 0) ? m_Radius : -(m_Radius - 6), 0, 0);
				
				if (WillCollide(heightMapInfo, newPos + dV))
					newPos.X = oldPos.X;


				// Validate new pos on the Z axis
				dV = new Vector3(0, 0, (movement.Z > 0) ? m_Radius : -(m_Radius - 3));
				
				// Two extra Z probes are offset along X (+radius and -6) so walls beside the
				// leading edge also stop Z movement.
				Vector3 dVR = new Vector3(dV.X + m_Radius, dV.Y, dV.Z);
				Vector3 dVL = new Vector3(dV.X - 6 , dV.Y, dV.Z);
				
				if (heightMapInfo.GetHeight(newPos + dV) != 0 ||
					heightMapInfo.GetHeight(newPos + dVR) != 0 ||
					heightMapInfo.GetHeight(newPos + dVL) != 0)
				{
					newPos.Z = oldPos.Z;
				}


				// Any change from oldPos means at least one axis was accepted, and the loop ends.
				// If neither axis moved, the next pass retries from a point shifted sideways.
				if (oldPos != newPos)
				{
					moveFound = true;

					// On a sideways retry, the accepted direction is rescaled to the original step
					// length, measured from the real position.
					if (i > 0)
					{
						// Cut down the movement
						newPos = m_Position + localVelocity.Length() * Vector3.Normalize(newPos - m_Position);
					}
					break;
				}

				// Move in the direction that will get us unstuck
				Vector3 bestDir = Vector3.Cross(movement, Vector3.Up);
				oldPos = m_Position + bestDir * ((i == 0) ? 3 : -3);

				// Get the new position
				newPos = oldPos + movement;
			}

			// When every attempt was blocked, the next position stays where it is, so
			// ApplyMovement leaves the player in place.
			if (!moveFound)
				newPos = m_Position;

			m_NextPosition = newPos;
		}
	}
}
