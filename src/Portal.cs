/*
 * A level entrance in the maze. An uncleared portal loads its level as soon as the player walks
 * into range. A cleared portal shows a tip and star counts and waits for A or X. PreDraw fills a
 * custom shader's parameters each frame and tints the portal green or red by cleared state, with a
 * pulsing glow.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AMG
{
    /// <summary>Portal class :: required per-level Portal functions</summary>
    public class Portal : MazeObject
    {
        /// <summary>
        /// Read once at construction from the game and not refreshed by this class.
        /// </summary>
        protected bool m_Cleared;
        protected string m_TargetLevel = "";
        protected float m_RotationSpeed = 45;
        protected float m_Radius = 25;
        protected float m_Rate = 80;
        /// <summary>
        /// The glow swings between 1.0 and 1.5 at 0.75 per second, taking about 0.67 seconds each
        /// way.
        /// </summary>
        private const float glowSpeed = 0.75f, maxGlowAmount = 1.5f;
        private float glowAmount = 1.0f;
        private bool glowUp = true;

        /// <summary>
        /// These parameters are looked up once in the constructor so PreDraw only sets values.
        /// </summary>
        private EffectParameter projectionParameter;
        private EffectParameter viewParameter;
        private EffectParameter worldParameter;
        private EffectParameter ambientColorParameter;
        private EffectParameter modelTextureParameter;
        private EffectParameter glowAmountParameter;
        private EffectParameter uOffsetParameter;
        private EffectParameter vOffsetParameter;

        public Portal(AvatarMazeGame game, Vector3 position, string tag, Model model, Texture2D texture)
            : base(game, tag, position, model, texture)
        {
            m_Cleared = game.IsLevelCleared(tag);
            // The tag is also the name of the level this portal loads.
            m_TargetLevel = tag;

            CustomEffect = game.Content.Load<Effect>("Shaders/TexturesAndColors");
            worldParameter = CustomEffect.Parameters["world"];
            viewParameter = CustomEffect.Parameters["view"];
            projectionParameter = CustomEffect.Parameters["projection"];
            ambientColorParameter = CustomEffect.Parameters["ambientColor"];
            modelTextureParameter = CustomEffect.Parameters["modelTexture"];
            glowAmountParameter = CustomEffect.Parameters["glowAmount"];
            uOffsetParameter = CustomEffect.Parameters["uOffset"];
            vOffsetParameter = CustomEffect.Parameters["vOffset"];
        }

        public override void Update(GameTime gameTime)
        {
            if (!IsAlive)
                return;

            // The cleared branch never calls base.Update, so OnTrigger and ShouldDraw are not
            // touched here.
            if (m_Cleared)
            {
                float dist = Vector3.Distance(Position, m_Game.Player.Position);
                if (dist < m_TriggerRadius)
                {
                    m_Game.TipString = "                         Press " + AvatarMazeGame.TOKEN_A_BUTTON + " to enter level";
                    // IsDown is true only on the press frame, so a held button requests the load
                    // once.
                    if (AvatarMazeGame.m_Controller.A.IsDown() || AvatarMazeGame.m_Controller.X.IsDown())
                        m_Game.RequestLevelLoad(m_TargetLevel);

                    int possible,found;
                    // Star counts are copied only when GetStarInfo reports success, otherwise the
                    // game keeps its earlier values.
                    if (m_Game.GetStarInfo(m_TargetLevel, out found,out possible))
                    {
                        m_Game.m_StarInfoNumPossible = possible;
                        m_Game.m_StarInfoNumFound = found;
                    }
                }
            }
            else
            {
                // The base calls OnTrigger only on the frame the player first comes within
                // m_TriggerRadius.
                base.Update(gameTime);
            }
        }

        public override void PreDraw(GameTime gameTime)
        {
            worldParameter.SetValue(Matrix);
            projectionParameter.SetValue(AvatarMazeGame.Camera.Projection);
            viewParameter.SetValue(AvatarMazeGame.Camera.View);
            modelTextureParameter.SetValue(Texture);

            // A cleared portal is tinted green and an uncleared one red.
            ambientColorParameter.SetValue(m_Cleared ? new Vector4(0,.25f,0, 1) : new Vector4(0.25f,0, 0, 1));

            uOffsetParameter.SetValue(0f);
            vOffsetParameter.SetValue(0f);

            float timeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The direction flips only after a bound is passed, so the value can overshoot by one
            // frame's step. At 60 frames per second that step is about 0.0125.
            glowAmount += timeDelta * (glowUp ? glowSpeed : -glowSpeed);
            if (glowAmount > maxGlowAmount || glowAmount < 1.0f)
                glowUp = !glowUp;

            glowAmountParameter.SetValue(glowAmount);
        }

        public override void OnTrigger()
        {
            // This guard matters only on the base path, which runs only for uncleared portals.
            if (m_Cleared == false)
                m_Game.RequestLevelLoad(m_TargetLevel);
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
