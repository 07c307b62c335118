/*
 * Runs the main menu: six picture entries stacked in a column, a cursor moved by scroll calls, and
 * a nested options menu. Scroll and select calls are ignored until more than 150 ms of draw time
 * has built up since the last accepted input, so DrawMenu must keep running each frame for input
 * to register. While the options menu is engaged, scroll and draw calls are handed to it.
 * Otherwise selecting an entry asks the GameModeController to change mode. Entry 1 is skipped by
 * scrolling and hidden when drawn unless ReturnOption is set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Tree.List;
using Tree.List.Environment;
namespace Tree.Managers {
	internal class Menu {
		/// <summary>
		/// Index into menuImages of the highlighted entry; as a byte, decrementing it from 0 gives
		/// 255, which ScrollUp relies on.
		/// </summary>
		private byte itemSelected;
		private bool optionsMenuEngaged;
		private byte numberOfItems;
		private SpriteBatch spriteBatch;
		/// <summary>
		/// Initialize fixes the entry order; the indexes match the cases in SelectItem, and 1 is
		/// the return-to-game entry.
		/// </summary>
		private Texture2D[] menuImages = new Texture2D[6];
		/// <summary>
		/// Phase of the sine bounce on the highlighted entry's scale; each DrawMenu call advances
		/// it by 0.03.
		/// </summary>
		private float selectedBounce;
		private Vector2 menuScale = new Vector2(0.4f, 0.4f);
		private Color regularColor = new Color(50, 178, 50);
		private Color selectedColor = new Color(140, 255, 50);
		private Vector2 menuLocation = new Vector2(400f, 150f);
		private int menuSpacing = 60;
		private string[] menuOptionTitles = new string[6];
		/// <summary>
		/// When true, scrolling past either end jumps to the other end; otherwise the cursor is
		/// held at the end.
		/// </summary>
		private bool wrapAround = true;
		private bool toggleReturnOption;
		private GameModeController gameModeController;
		private OptionsMenu optionsMenu = new OptionsMenu();
		/// <summary>
		/// Must be assigned from outside before the options menu's entry 4 is chosen, because
		/// SelectItem calls SaveOptions on it.
		/// </summary>
		public HighScoreTable highScoreTable;
		/// <summary>
		/// Milliseconds added up by DrawMenu since the last accepted input; InterfaceTimer reads
		/// and resets it.
		/// </summary>
		private float timer;
		public Menu() {
		}
		public void Initialize(SpriteBatch spriteBatch, ContentManager content, GameModeController gameModeController, Sound sound) {
			this.spriteBatch = spriteBatch;
			this.optionsMenu.Initialize(spriteBatch, content, sound);
			this.gameModeController = gameModeController;
			this.menuImages[0] = content.Load<Texture2D>("Content\\Picture\\gameSprites\\NewGame");
			this.menuImages[1] = content.Load<Texture2D>("Content\\Picture\\gameSprites\\ReturnToGame");
			this.menuImages[2] = content.Load<Texture2D>("Content\\Picture\\gameSprites\\HighScores");
			this.menuImages[3] = content.Load<Texture2D>("Content\\Picture\\gameSprites\\GameControls");
			this.menuImages[4] = content.Load<Texture2D>("Content\\Picture\\gameSprites\\GameOptions");
			this.menuImages[5] = content.Load<Texture2D>("Content\\Picture\\gameSprites\\Quit");
			this.menuOptionTitles[0] = "NEW GAME";
			this.menuOptionTitles[1] = "RETURN TO GAME";
			this.menuOptionTitles[2] = "HIGH SCORES";
			this.menuOptionTitles[3] = "CONTROLS";
			this.menuOptionTitles[4] = "OPTIONS";
			this.menuOptionTitles[5] = "QUIT";
			// The scroll bounds and SetMenuOption use this count, so it is 0 until Initialize
			// runs.
			this.numberOfItems = (byte) this.menuImages.Length;
		}
		public Vector2 MenuScale {
			get {
				return this.menuScale;
			}
			set {
				this.menuScale = value;
				// Copies the value to the options menu so both menus share one size; MenuLocation
				// does the same for position.
				optionsMenu.MenuScale = this.menuScale;
			}
		}
		public Vector2 MenuLocation {
			get {
				return this.menuLocation;
			}
			set {
				this.menuLocation = value;
				optionsMenu.MenuLocation = this.menuLocation;
			}
		}
		public void ScrollUp() {
			if (InterfaceTimer()) {
				if (optionsMenuEngaged) {
					optionsMenu.ScrollUp();
				} else {
					// From 0 this gives 255, which the bounds check below treats as running off
					// the top.
					itemSelected--;
					// Restarting the phase at pi makes the sine start at zero, so the new entry
					// begins at its base scale.
					selectedBounce = MathHelper.Pi;
					// Skips the hidden return entry, e.g. 2 goes to 1 and then on to 0.
					if (!toggleReturnOption && itemSelected == 1) {
						itemSelected--;
					}
					// Only the underflow to 255 passes this test; with wrapping the cursor lands
					// on the last entry, 5, otherwise on 0.
					if (itemSelected > numberOfItems) {
						if (wrapAround) {
							itemSelected = (byte) (numberOfItems - 1);
							return;
						}
						itemSelected = 0;
					}
				}
			}
		}
		public void ScrollDown() {
			if (InterfaceTimer()) {
				if (optionsMenuEngaged) {
					optionsMenu.ScrollDown();
				} else {
					itemSelected++;
					selectedBounce = MathHelper.Pi;
					if (!toggleReturnOption && itemSelected == 1) {
						itemSelected++;
					}
					// e.g. from 5 the cursor becomes 6 and then wraps to 0, or is held at 5
					// without wrapping.
					if (itemSelected > numberOfItems - 1) {
						if (wrapAround) {
							itemSelected = 0;
						} else {
							itemSelected = (byte)(numberOfItems - 1);
						}
					}
				}
			}
		}
		public void ScrollLeft() {
			if (InterfaceTimer()) {
				if (optionsMenuEngaged) {
					optionsMenu.ScrollLeft();
				}
			}
		}
		public void ScrollRight() {
			if (InterfaceTimer()) {
				if (optionsMenuEngaged) {
					optionsMenu.ScrollRight();
				}
			}
		}
		public int MenuResult {
			get {
				return this.itemSelected;
			}
		}
		public void SelectItem() {
			if (InterfaceTimer()) {
				if (optionsMenuEngaged) {
					// Options entry 4 saves settings through highScoreTable and returns to this
					// menu, and entry 3 switches to credits; the options menu handles every other
					// entry itself.
					if (optionsMenu.MenuResult == 4) {
						this.highScoreTable.SaveOptions();
						optionsMenuEngaged = false;
						return;
					}
					if (optionsMenu.MenuResult == 3) {
						gameModeController.ChangeMode((byte)GameMode.credits);
						return;
					}
					optionsMenu.SelectItem();
				} else {
					switch (itemSelected) {
					case 0:
						break;
					case 1:
						if (toggleReturnOption) {
							gameModeController.ChangeMode((byte)GameMode.running);
						}
						return;
					case 2:
						gameModeController.ChangeMode((byte)GameMode.displayHighScore);
						return;
					case 3:
						gameModeController.ChangeMode((byte)GameMode.paused);
						return;
					case 4:
						this.optionsMenuEngaged = true;
						return;
					case 5:
						break;
					default:
						return;
					}
				}
			}
		}
		public void SetMenuOption(int defaultSelection) {
			this.itemSelected = (byte)defaultSelection;
			// Out-of-range values fall back to entry 0; a negative int cast to byte becomes a
			// large value such as 255 and is caught here too.
			if (this.itemSelected > this.numberOfItems - 1) {
				this.itemSelected = 0;
			}
		}
		public bool ReturnOption {
			get {
				return this.toggleReturnOption;
			}
			set {
				this.toggleReturnOption = value;
			}
		}
		public OptionsMenu OptionsMenu {
			get {
				return optionsMenu;
			}
			set {
				optionsMenu = value;
			}
		}
		public Sound Sound {
			set {
				optionsMenu.Sound = value;
			}
		}
		/// <summary>
		/// Returns true at most once per 150 ms of built-up draw time and resets the count only
		/// then, so rejected calls do not delay the next accepted one.
		/// </summary>
		private bool InterfaceTimer() {
			if (timer > 150.0f) {
				timer = 0.0f;
				return true;
			}
			return false;
		}
		public void DrawMenu(GameTime gameTime) {
			timer += gameTime.ElapsedGameTime.Milliseconds;
			if (optionsMenuEngaged) {
				optionsMenu.DrawMenu();
			} else {
				Rectangle destinationRectangle = new Rectangle();
				int positionFilter = 0;
				selectedBounce += 0.03f;
				// Moves the cursor off the return entry if something such as SetMenuOption put it
				// there while that entry is hidden.
				if (itemSelected == 1 && !toggleReturnOption) {
					itemSelected = 0;
				}
				for (int i = 0; i < menuImages.Length; i++) {
					Color color;
					Vector2 scale;
					if (i == itemSelected) {
						color = selectedColor;
						// The sine adds up to ±0.10 to the base scale, so 0.4 swings between 0.3
						// and 0.5.
						scale.X = (float)((Math.Sin(selectedBounce) * 0.10f)+ menuScale.X);
						scale.Y = (float)((Math.Sin(selectedBounce) * 0.10f)+ menuScale.Y);
					} else {
						color = regularColor;
						scale = menuScale;
					}
					// positionFilter counts only the entries that are drawn, so hiding entry 1
					// leaves no gap in the column.
					if (i != 1 || toggleReturnOption) {
						// Centres each image on menuLocation.X and places row n at menuLocation.Y
						// + 60n, then applies the level's resolution factor; a 500-pixel-wide
						// image at scale 0.4 is 200 wide and starts at 400 - 100 = 300 before that
						// factor.
						destinationRectangle.X = (int)((this.menuLocation.X - this.menuImages[i].Width * scale.X / 2f)* LevelBorders.resolutionScale.X);
						destinationRectangle.Y = (int)((this.menuLocation.Y + positionFilter * this.menuSpacing - this.menuImages[i].Height * scale.Y / 2f)* LevelBorders.resolutionScale.Y);
						destinationRectangle.Width = (int) (this.menuImages[i].Width * scale.X * LevelBorders.resolutionScale.X);
						destinationRectangle.Height = (int) (this.menuImages[i].Height * scale.Y* LevelBorders.resolutionScale.Y);
						spriteBatch.Draw(this.menuImages[i], destinationRectangle, color);
						positionFilter++;
					}
				}
			}
		}
	}
}
