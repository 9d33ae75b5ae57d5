/*
 * Draws a vertical list of text entries and moves a highlight through them in response to
 * controller input. Update skips disabled entries and wraps at both ends. Pressing A runs the
 * highlighted entry's MenuEvent, and B or Back leaves the menu in a way that depends on the game's
 * menu state. Draw and DrawActiveOnly place rows m_Spacing pixels apart, starting from m_Position.
 * The game reference, the fonts and the transition timer are static, so all menus share them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AMG
{
    /// <summary>
    /// The handler a menu entry runs when it is chosen.
    /// </summary>
    public delegate void MenuEvent();

    class Menu
    {
        #region Members
        /// <summary>
        /// Static, so each new Menu overwrites it and every menu uses the game passed in last.
        /// </summary>
        static AvatarMazeGame m_Game;

        /*Scroll transition*/ public static float m_TotalTransitionTime= .25f; public static float m_CurTransitionTime = 0;

        public Vector2 m_Position;
        public int m_Spacing = 60, m_CurActive = 0;
        public static SpriteFont m_Font;
        public static SpriteFont m_DisabledFont;
        public List<Entry> m_Entries = new List<Entry>();

        public class Entry
        {
            public string m_String;
            public MenuEvent Event;
            public bool Enabled = true;

            public Entry(string text, MenuEvent menuEvent)
            {
                m_String = text;
                Event = menuEvent;
            }
        }
        #endregion




        #region Constructors
        public Menu(AvatarMazeGame game)
        { m_Game = game; }
        #endregion

        #region Update
        /// <summary>
        /// A default update function; allows us to slide menu items up/down and to select an item using
        /// events that were set when the menu was created; also allows us to return to the previous menu
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            // Seconds since the last frame, used to count down the transition timer.
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds; // For key repeat stuff

            bool changed = false;

            // While the shared transition timer is above zero, all input is ignored and the timer
            // drops by the frame time. For example, 0.25 s lasts about 15 frames at 60 frames per
            // second.
            if (m_CurTransitionTime > 0)
                m_CurTransitionTime -= elapsed;
            else
            {
                // Navigation up and down
                if (AvatarMazeGame.m_Controller.Up.IsHeld() && AvatarMazeGame.m_CurDPadDelay <= 0)
                {
                    // Restarting the shared D-pad delay stops a held direction from moving the
                    // cursor again until m_CurDPadDelay is back at zero or below.
                    AvatarMazeGame.m_CurDPadDelay = AvatarMazeGame.m_TotalDPadDelay;
                    do
                    {
                        // Steps back, wrapping around, until it reaches an enabled entry. With
                        // four entries and index 3 disabled, Up from 0 goes to 3 and then stops at
                        // 2. The loop ends only on an enabled entry, so the menu needs at least
                        // one.
                        m_CurActive--;
                        if (m_CurActive < 0)
                            m_CurActive = m_Entries.Count - 1;
                    }
                    while (!m_Entries[m_CurActive].Enabled);
                    changed = true;
                }

                if (AvatarMazeGame.m_Controller.Down.IsHeld() && AvatarMazeGame.m_CurDPadDelay <= 0)
                {
                    AvatarMazeGame.m_CurDPadDelay = AvatarMazeGame.m_TotalDPadDelay;
                    do
                    {
                        m_CurActive++;
                        if (m_CurActive > m_Entries.Count - 1)
                            m_CurActive = 0;
                    }
                    while (!m_Entries[m_CurActive].Enabled);
                    changed = true;
                }

                // The selection sound plays once, even when Up and Down both moved the cursor in
                // the same frame.
                if (changed)
                    m_Game.m_MenuSelectionChanged.Play();

                // Confirm and cancel
                if (AvatarMazeGame.m_Controller.A.IsDown() && m_Entries[m_CurActive].Enabled)
                    m_Entries[m_CurActive].Event.Invoke();

                // On the title menu, cancelling returns to waiting for Start and clears the save
                // device and the save-data flag. In settings it goes back through OnOptionsReturn.
                // Anywhere else it just closes the menu.
                if (AvatarMazeGame.m_Controller.B.IsDown() || AvatarMazeGame.m_Controller.Back.IsDown())
                {
                    if (m_Game.m_MenuState == AvatarMazeGame.MenuState.Title)
                    {
                        m_Game.AwaitingStartPress = true;
                        m_Game.m_SaveDataExists = false;
                        Global.SaveDevice = null;
                        m_Game.CloseMenu();
                    }
                    else if (m_Game.m_MenuState == AvatarMazeGame.MenuState.Settings)
                        m_Game.OnOptionsReturn();
                    else
                        m_Game.CloseMenu();
                }
            }
        }
        #endregion

        #region Draw
        /// <summary>
        /// A default drawing function; draws the entries in the menu vertically with the current active in white and the others in dark gray
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch)
        {
            // Rows start 20 pixels right of and below m_Position. With spacing 60, the third entry
            // is drawn at m_Position + (20, 140).
            Vector2 firstLine = new Vector2(20, 20);

            int i = 0;

            foreach (Entry entry in m_Entries)
            {
                // The active row is white and the other rows dark gray. Disabled rows use the
                // disabled font and the colour scaled by 0.65, which also lowers the alpha because
                // Color * float scales every channel.
                Color color = i == m_CurActive ? Color.White : new Color(0.25f, 0.25f, 0.25f,0.9f);
                spriteBatch.DrawString(entry.Enabled ? m_Font : m_DisabledFont, entry.m_String, m_Position + firstLine, entry.Enabled ? color : color * .65f);
                firstLine.Y += m_Spacing;
                i++;
            }
        }
        #endregion
        
        /// <summary>
        /// Draws only the highlighted entry, in the given colour. It still moves the row offset for
        /// every entry, so the text lands exactly where Draw would put it.
        /// </summary>
        public virtual void DrawActiveOnly(SpriteBatch spriteBatch, Color color)
        {
            Vector2 firstLine = new Vector2(20, 20);

            int i = 0;

            foreach (Entry entry in m_Entries)
            {
                if(i == m_CurActive)
                    spriteBatch.DrawString(entry.Enabled ? m_Font : m_DisabledFont, entry.m_String, m_Position + firstLine, entry.Enabled ? color : color * .65f);
                firstLine.Y += m_Spacing;
                i++;
            }
        }
    }
}
