/*
 * Title screen that waits for a select press, then sets every signed-in gamer's presence to the
 * menu, records the pressing pad as the controlling player and opens the main menu. Back does
 * nothing here, and Draw shows only the title, sliding it with the screen transition.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage; 

namespace JoustingGame
{
	class PressStartScreen : MenuScreen
	{
		MenuEntry pressStartMenuEntry;

		public PressStartScreen() : base("<<< Press Start >>>")
		{
			pressStartMenuEntry = new MenuEntry(string.Empty);

			SetMenuEntryText();

			pressStartMenuEntry.Selected += pressStartMenuEntrySelected;

			MenuEntries.Add(pressStartMenuEntry);
		}

		void SetMenuEntryText()
		{
			pressStartMenuEntry.Text = "(new start screen coming soon...)";
		}

		void pressStartMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			foreach (SignedInGamer gamer in Gamer.SignedInGamers)
			{
				gamer.Presence.PresenceMode = GamerPresenceMode.AtMenu;
			}
			// Whoever pressed start becomes the controlling player for the screens that follow.
			ScreenManager.controllingPlayer = e.PlayerIndex;
			ScreenManager.AddScreen(new MainMenuScreen(), e.PlayerIndex);
		}

		/// <summary>
		/// Left empty so that cancelling on the title screen has no effect.
		/// </summary>
		protected override void OnCancel(PlayerIndex playerIndex)
		{
		}

		public override void Draw(GameTime gameTime)
		{
			SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
			SpriteFont font = ScreenManager.Font;

			Vector2 position = new Vector2(100, 150);
			// Squaring eases the slide; for example TransitionPosition 0.5 gives 0.25, which lifts
			// the title 25 pixels.
			float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

			if (ScreenState == ScreenState.TransitionOn)
			{
				position.X -= transitionOffset * 256;
			}
			else
			{
				position.X += transitionOffset * 512;
			}

			spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
			Vector2 titlePosition = new Vector2(620, 300);
			// The origin is the text's centre, so the title stays centred on (620, 300) even when
			// drawn at scale 2.
			Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
			Color titleColor = new Color(82, 78, 36, (int)TransitionAlpha);
			float titleScale = 2;

			titlePosition.Y -= transitionOffset * 100;

			spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor, 0,
				titleOrigin, titleScale, SpriteEffects.None, 0);
			spriteBatch.End();
		}
	}
}
