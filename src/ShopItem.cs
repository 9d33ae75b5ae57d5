/*
 * Holds one shop entry's name, images, tooltip and price; the price is discounted once a
 * particular other shop item has been bought.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace AMG
{
    public class ShopItem
    {
        public string m_Name;
        public Texture2D m_Texture;
        public Texture2D m_Suit; // The suits themselves will be a texture
        /// <summary>
        /// Returns the base price cut by a quarter and truncated whenever ShopItems[3] is
        /// purchased, so 99 becomes 74. The setter stores the undiscounted base price.
        /// </summary>
        public int Price { get { return m_Game.ShopItems[3].m_Purchased == true ? (int)(m_Price*.75f) : m_Price; } set { m_Price = value; } }
        public bool m_Purchased;
        public string m_ToolTip;

        private AvatarMazeGame m_Game;
        private int m_Price;

        public ShopItem(AvatarMazeGame game, string name, string tip, Texture2D texture, int price, Texture2D suit)
        {
            m_Name = name;
            m_Texture = texture;
            m_Price = price;
            m_Suit = suit;
            m_ToolTip = tip;
            m_Game = game;
        }
    }
}
