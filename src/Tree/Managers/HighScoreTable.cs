using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml.Serialization;
using Tree;

namespace Tree.Managers
{
    /// <summary>
    /// Keeps a ten-entry table of names and scores in descending order, together with three option
    /// values, and stores them all as XML in one file. The first Load or Save call opens the
    /// storage-device selector asynchronously and passes Load or Save as its callback. The flag
    /// memoryGuideIsVisible tells that callback to finish the selector and keep the chosen device.
    /// Later calls reuse the stored result and call Load or Save directly with the kept device. A
    /// missing file, a disconnected device, or certain exceptions reset the table to defaults. A
    /// successful load then fires the OptionsLoaded callback.
    /// </summary>
    class HighScoreTable
    {
        #region Members
        const int numberOfScores = 10;
        /// <summary>
        /// Index 0 holds the highest score. AddNewScore keeps this order, and both CheckScore and
        /// SubmitScore rely on it. Before any load every entry is 0, so any positive score
        /// qualifies.
        /// </summary>
        double[] score = new double[numberOfScores];
        string[] name = new string[numberOfScores];
        Texture2D tableBackground;
        Texture2D belroriaURL;
        Vector2 tableScale = new Vector2(.35f, .35f);
        string playerName;

        SpriteBatch spriteBatch;
        OptionsMenu optionsMenu;

        /// <summary>
        /// This stays null until the selector is first opened; LoadHighScores and SaveHighScores
        /// use that to decide whether to show the selector.
        /// </summary>
        IAsyncResult synchResult;

        // Storage device
        StorageDevice storageDevice;

        /// <summary>
        /// This is set just before the selector opens. It makes the next Load or Save call
        /// EndShowStorageDeviceSelector exactly once.
        /// </summary>
        bool memoryGuideIsVisible;
        bool memoryRemovedIsVisible;
        bool gameSaveRequested;
        ArborVitae game;
        StateSwitching.StateGraphs.FSMNode optionsLoadedCallback;

        #endregion

        #region Constructor

        public HighScoreTable(Menu menu)
        {
            // The options menu supplies and receives the three option values that share the file
            // with the scores.
            menu.highScoreTable = this;
            optionsMenu = menu.OptionsMenu;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called at Startup
        /// </summary>
        public void Initialize(SpriteBatch spriteBatch, ContentManager content, ArborVitae game)
        {
            // This must run before DisplayHighScore or DisplayCredits, which draw with this batch
            // and these textures.
            this.spriteBatch = spriteBatch;
            tableBackground = content.Load<Texture2D>("Content\\Picture//gameSprites//highScoreBackDrop");
            belroriaURL = content.Load<Texture2D>("Content\\Picture//gameSprites//spiritURL");
            this.game = game;
        }

        public bool GameSaveRequested { get { return gameSaveRequested; } }
        /// <summary>
        /// Checks the provided score against the list to see if worthy of a new entry
        /// </summary>
        /// <param name="newScore">player score</param>
        /// <returns>true or false</returns>
        public bool CheckScore(double newScore)
        {
            for (int i = 0; i < numberOfScores; i++)
            {
                // The result is true if the score beats any entry, but it is always false while
                // the cheated flag is set. For example, with 333 as the lowest entry, a score of
                // 400 returns true at i = 9.
                if (newScore > score[i] && !Tree.List.Environment.LevelBorders.cheated)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks a new score against the table and updates it if high enough
        /// </summary>
        /// <param name="newScore"> new player score </param>
        public bool SubmitScore(double newScore, String playerName)
        {
            // The fraction is dropped before comparing, so 8500.9 is stored as 8500. Because the
            // comparison is strict, a tied score lands below the existing entry.
            newScore = (int)newScore;
            this.playerName = playerName;

            // The first entry the score beats is its insertion point. This method does not check
            // the cheated flag.
            for (int i = 0; i < numberOfScores; i++)
            {
                if (newScore > score[i])
                {
                    AddNewScore(newScore, i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// General high score table
        /// </summary>
        public void DisplayHighScore()
        {
            // The margin is 100 units at the base resolution, scaled to the current screen.
            int edgeOffsetX = (int)(100 * Tree.List.Environment.LevelBorders.resolutionScale.X);
            int edgeOffsetY = (int)(100 * Tree.List.Environment.LevelBorders.resolutionScale.Y);

            // The backdrop fills the screen minus that margin on every side.
            spriteBatch.Draw(tableBackground, new Rectangle(edgeOffsetX, edgeOffsetY, Tree.List.Environment.LevelBorders.halfScreenWidth * 2 - (edgeOffsetX * 2), Tree.List.Environment.LevelBorders.halfScreenHeight * 2 - (edgeOffsetY * 2)), Color.White);

            for (int i = 0; i < numberOfScores; i++)
            {
                // Null names and zero scores are skipped, so an unloaded table draws only the
                // backdrop.
                if (name[i] != null)
                {
                    // Rows sit 35 units apart from y = 130. Names are left-aligned at x = 130 and
                    // scores are right-aligned at x = 670, all scaled by resolution.
                    TextWriter.DrawText(name[i].ToString(), new Vector2(130, 130 + i * 35) * Tree.List.Environment.LevelBorders.resolutionScale, tableScale * Tree.List.Environment.LevelBorders.resolutionScale, Color.Chartreuse);
                }
                if (score[i] != 0)
                {
                    TextWriter.DrawTextRightJustified(score[i].ToString(), new Vector2(670, 130 + i * 35) * Tree.List.Environment.LevelBorders.resolutionScale, tableScale * Tree.List.Environment.LevelBorders.resolutionScale, Color.Chartreuse);
                }
            }
        }

        /// <summary>
        /// Draws the credits screen
        /// </summary>
        public void DisplayCredits()
        {
            int edgeOffsetX = (int)(100 * Tree.List.Environment.LevelBorders.resolutionScale.X);
            int edgeOffsetY = (int)(100 * Tree.List.Environment.LevelBorders.resolutionScale.Y);

            spriteBatch.Draw(tableBackground, new Rectangle(edgeOffsetX, edgeOffsetY, Tree.List.Environment.LevelBorders.halfScreenWidth * 2 - (edgeOffsetX * 2), Tree.List.Environment.LevelBorders.halfScreenHeight * 2 - (edgeOffsetY * 2)), Color.White);

            // Each line's height is a fraction of halfScreenHeight, so the layout follows the
            // screen size.
            TextWriter.DrawCenteredText("CREDITS", new Vector2(Tree.List.Environment.LevelBorders.halfScreenWidth, Tree.List.Environment.LevelBorders.halfScreenHeight * .45f), .6f * Tree.List.Environment.LevelBorders.resolutionScale, Color.Chartreuse);

            TextWriter.DrawCenteredText("%Programmers%", new Vector2(Tree.List.Environment.LevelBorders.halfScreenWidth, Tree.List.Environment.LevelBorders.halfScreenHeight * .65f), .4f * Tree.List.Environment.LevelBorders.resolutionScale, Color.Chartreuse);
            TextWriter.DrawCenteredText("Alex Example", new Vector2(Tree.List.Environment.LevelBorders.halfScreenWidth, Tree.List.Environment.LevelBorders.halfScreenHeight * .82f), .4f * Tree.List.Environment.LevelBorders.resolutionScale, Color.Chartreuse);
            TextWriter.DrawCenteredText("Sam Sample", new Vector2(Tree.List.Environment.LevelBorders.halfScreenWidth, Tree.List.Environment.LevelBorders.halfScreenHeight * .92f), .4f * Tree.List.Environment.LevelBorders.resolutionScale, Color.Chartreuse);

            TextWriter.DrawCenteredText("%Music%", new Vector2(Tree.List.Environment.LevelBorders.halfScreenWidth, Tree.List.Environment.LevelBorders.halfScreenHeight * 1.15f), .4f * Tree.List.Environment.LevelBorders.resolutionScale, Color.Chartreuse);
            TextWriter.DrawCenteredText("Composer Example", new Vector2(Tree.List.Environment.LevelBorders.halfScreenWidth, Tree.List.Environment.LevelBorders.halfScreenHeight * 1.32f), .4f * Tree.List.Environment.LevelBorders.resolutionScale, Color.Chartreuse);
            // The origin at half the texture's size centres it horizontally on the screen, drawn
            // at half scale.
            spriteBatch.Draw(belroriaURL, new Vector2(Tree.List.Environment.LevelBorders.halfScreenWidth, Tree.List.Environment.LevelBorders.halfScreenHeight * 1.5f), null, Color.Chartreuse, 0, new Vector2(belroriaURL.Width / 2, belroriaURL.Height / 2), new Vector2(.5f, .5f) * Tree.List.Environment.LevelBorders.resolutionScale, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Sets the score at the correct list location
        /// </summary>
        void AddNewScore(double newScore, int index)
        {
            // Copying from the bottom up moves each entry before it is overwritten, and the old
            // last entry is dropped. For example, inserting at index 2 moves entries 2–8 to 3–9.
            for (int i = numberOfScores - 1; i > index; i--)
            {
                score[i] = score[i - 1];
                name[i] = name[i - 1];
            }
            name[index] = playerName;
            score[index] = newScore;
            // Every accepted score writes the whole file at once.
            SaveHighScores();
        }

        /// <summary>
        /// Fills the table with the default scores and resets the option values
        /// </summary>
        void InitializeHighScoreTable()
        {
            // The default scores are already in descending order, as the insertion logic requires.
            score = new double[numberOfScores] { 10000, 9500, 9000, 8500, 8000, 7500, 7000, 6500, 6000, 333 };
            name = new String[numberOfScores]
            { "Cheesy Ace",
            "Dr Sample Napalm",
            "Sample McAwesome",
            "Green Thumbs",
            "Binary Tree",
            "2Phat2Grow",
            "DMenace",
            "Round Pixel",
            "Bottom Feeder",
            "Sakujyo"};

            // Slots 0, 1 and 2 are the values Save writes as music volume, sound volume and
            // comments.
            optionsMenu.SetMenuValue(0, 80);
            optionsMenu.SetMenuValue(1, 80);
            optionsMenu.SetMenuValue(2, 50);
        }

        public void LoadHighScores()
        {
            try
            {

                // Open
                if (synchResult == null)
                {


                    object state = "Score File";
                    memoryGuideIsVisible = true;
                    // The selector runs asynchronously and Load is its callback. Errors inside
                    // that callback are not caught by this try, which has already exited.
                    synchResult = Guide.BeginShowStorageDeviceSelector(Load, state);
                }
                else
                {
                    // Later loads skip the selector and use the device kept from the first call.
                    // Errors from this direct call do reach the handlers below.
                    Load(synchResult);
                }
            }
            catch (IOException)
            {
                // Only IOException and an unreadable file fall back to the default table; other
                // exceptions propagate.
                InitializeHighScoreTable();
            }
            catch (InvalidOperationException)
            {
                // This resets the table the same way the IOException handler does.
                InitializeHighScoreTable();
            }
        }

        private void SaveHighScores()
        {
            try
            {

                // Open
                if (synchResult == null)
                {
                    memoryGuideIsVisible = true;

                    object state = "Score File";
                    // Save becomes the selector callback here, so the first save of a session runs
                    // asynchronously.
                    synchResult = Guide.BeginShowStorageDeviceSelector(Save, state);
                }
                else
                {
                    Save(synchResult);
                }
            }
            catch
            {

            }
        }

        private void Save(IAsyncResult result)
        {
            // Uses the callback argument, as the stored result is not yet set while the selector
            // reports back.
            if (memoryGuideIsVisible)
            {
                // This keeps the chosen device, and clearing the flag makes later direct calls
                // skip EndShowStorageDeviceSelector.
                storageDevice = Guide.EndShowStorageDeviceSelector(result);
                memoryGuideIsVisible = false;
            }

            // Open a storage container.
            if (storageDevice != null && storageDevice.IsConnected)
            {
                // Load opens the same container and file name, so both see one save file.
                StorageContainer container = storageDevice.OpenContainer("Arbor Vitae");

                // Get the path of the save game.

                string filename = Path.Combine(container.Path, "highscores.sav");

                // Delete save if it exists
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }

                // Create the data to save.

                SaveGame data;
                data = default(SaveGame);
                data.highScores = new HighScoreEntry[numberOfScores];
                for (int i = 0; i < numberOfScores; i++)
                {
                    data.highScores[i].name = name[i];
                    data.highScores[i].score = score[i];
                }

                // The three option slots go into the file, and mouse sensitivity is always written
                // as 50.
                data.musicVolume = optionsMenu.GetMenuValue(0);
                data.soundVolume = optionsMenu.GetMenuValue(1);
                data.comments = optionsMenu.GetMenuValue(2);
                data.mouseSensitivity = 50;

                // Open new save game file
                FileStream stream = File.Open(filename, FileMode.Create);
                XmlSerializer serializer = new XmlSerializer(typeof(SaveGame));
                try
                {
                    serializer.Serialize(stream, data);
                }
                finally
                {
                    // The container is disposed even if serialization fails.
                    stream.Close();

                    // Dispose the container, to commit changes.
                    container.Dispose();
                }
            }
        }

        private void Load(IAsyncResult result)
        {
            if (memoryGuideIsVisible)
            {
                // This works the same way as in Save: only the call that follows the selector
                // takes the device from the result.
                storageDevice = Guide.EndShowStorageDeviceSelector(result);
                memoryGuideIsVisible = false;
            }

            // With no device chosen, nothing is loaded or reset and the table keeps its current
            // contents.
            if (storageDevice != null)
            {
                if (storageDevice.IsConnected)
                {

                    StorageContainer container = storageDevice.OpenContainer("Arbor Vitae");

                    // Get the path of the save game.

                    string filename = Path.Combine(container.Path, "highscores.sav");

                    // If no save file, initialize table and stop here
                    if (File.Exists(filename) == false)
                    {
                        // A missing file resets to defaults, and OptionsLoaded does not fire on
                        // this path.
                        InitializeHighScoreTable();
                        container.Dispose();
                        return;
                    }

                    // Open the file.

                    SaveGame data;
                    FileStream stream = File.Open(filename, FileMode.Open, FileAccess.Read);
                    XmlSerializer serializer = new XmlSerializer(typeof(SaveGame));
                    try
                    {
                        data = (SaveGame)serializer.Deserialize(stream);
                    }
                    catch
                    {
                        // A file that does not read releases the container before the error goes on.
                        container.Dispose();
                        // The error goes back to the caller after the container is released.
                        throw;
                    }
                    finally
                    {
                        stream.Close();
                    }

                    // The file must hold at least numberOfScores entries, because every index is
                    // read.
                    for (int i = 0; i < numberOfScores; i++)
                    {
                        name[i] = data.highScores[i].name;
                        score[i] = data.highScores[i].score;
                    }

                    optionsMenu.SetMenuValue(0, data.musicVolume);
                    optionsMenu.SetMenuValue(1, data.soundVolume);
                    optionsMenu.SetMenuValue(2, data.comments);

                    // OptionsLoaded must be assigned before a save file is loaded, since it is
                    // invoked without a null check.
                    OptionsLoaded.Invoke();

                    // Dispose the container, to commit changes.
                    container.Dispose();
                }
                else
                {
                    InitializeHighScoreTable();
                }
            }
        }

        public void SaveOptions()
        {
            // Options and scores share one file, so saving the options rewrites the score table
            // too.
            SaveHighScores();
        }

        public StateSwitching.StateGraphs.FSMNode OptionsLoaded { get { return optionsLoadedCallback; } set { optionsLoadedCallback = value; } }
        #endregion
    }
}
