/*
 * Runs an XNA window that shows a tile grid and a path between two tiles. The constructor sizes
 * the back buffer from gameSize and creates the PathFinder with 32-pixel tiles. Initialize has
 * PathFinder build its grid. Update then turns a held mouse button into a tile and asks for a new
 * path on each of those frames. Space switches whether clicks move the start or the end tile, and
 * Draw lets PathFinder paint the grid before adding a title and a timing line.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace AStar
{
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        private GraphicsDeviceManager graphics;

        public SpriteBatch spriteBatch;

        private PathFinder pathFinder;

        /// <summary>
        /// Start and end are tile coordinates, not pixels; both stay at (0,0) until a click sets
        /// them.
        /// </summary>
        public Vector2 startPosition;
        public Vector2 endPosition;

        /// <summary>
        /// Window size in pixels; PathFinder derives its tile counts from it, so 640 by 640 with
        /// 32-pixel tiles gives a 20 by 20 grid.
        /// </summary>
        public Vector2 gameSize = new Vector2(640, 640);

        /// <summary>
        /// Keyboard state saved at the end of the last Update and compared with the current one, so
        /// holding Space flips the mode only once.
        /// </summary>
        private KeyboardState prevKeyboardState;

        private bool changingStart = false;

        public SpriteFont font12;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            graphics.PreferredBackBufferWidth = (int)gameSize.X;
            graphics.PreferredBackBufferHeight = (int)gameSize.Y;

            IsMouseVisible = true;

            pathFinder = new PathFinder(this, 32);
        }

        protected override void Initialize()
        {
            // PathFinder loads its own textures through Content here, fills the grid and runs a
            // first search, so its tiles exist before any Update or Draw.
            pathFinder.Initialize();

            prevKeyboardState = Keyboard.GetState();

            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            
            font12 = Content.Load<SpriteFont>("media/fonts/font12");
        }
        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                Exit();

            MouseState mouse = Mouse.GetState();

            if (mouse.LeftButton == ButtonState.Pressed || mouse.RightButton == ButtonState.Pressed)
            {
                // The left button searches with straight moves only; the right button also allows
                // diagonal steps.
                bool allowDiagonal = mouse.RightButton == ButtonState.Pressed;
                // mouse.X and gridSize are both ints, so the division truncates to a whole tile:
                // pixel 100 with 32-pixel tiles gives column 3.
                float newX = mouse.X / pathFinder.gridSize;
                float newY = mouse.Y / pathFinder.gridSize;

                int tileClicked = pathFinder.XYtoIndex((int)newX, (int)newY);

                // Integer division rounds a small negative pixel up to 0, so the pixel itself is
                // checked for that; the column is checked so a click right of the grid can't map
                // onto the next row.
                if (!(tileClicked >= pathFinder.Width * pathFinder.Height || tileClicked < 0 || mouse.X < 0 || mouse.Y < 0 || newX >= pathFinder.Width))
                {
                    if (changingStart)
                        startPosition = new Vector2(newX, newY);
                    else
                        endPosition = new Vector2(newX, newY);

                    // Clicks use the list-based search, while the first path at start-up used the
                    // heap; the search repeats on every frame the button stays down.
                    pathFinder.drawInfo = true;
                    pathFinder.useHeap = false;
                    pathFinder.pathBlue = pathFinder.GetPath(startPosition, endPosition, allowDiagonal);
                }
            }

            //toggle change start position
            if (Keyboard.GetState().IsKeyDown(Keys.Space) && !prevKeyboardState.IsKeyDown(Keys.Space))
            {
                changingStart = !changingStart;
            }

            prevKeyboardState = Keyboard.GetState();

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            // PathFinder.Draw opens and closes its own SpriteBatch pass, so it stays outside the
            // Begin/End pair below, because SpriteBatch won't begin a second pass before the first
            // ends.
            pathFinder.Draw(gameTime);

            spriteBatch.Begin();

            string startPositionString = "StartPosition";
            if (!changingStart)
                startPositionString = "EndPosition";

            string title = "GameWidth: " + pathFinder.Width + " tiles, GameHeight: " + pathFinder.Height +" tiles";
            Vector2 titleSize = font12.MeasureString(title);
            // Subtracting half the measured size centers the text on a point 15 pixels below the
            // top edge.
            spriteBatch.DrawString(font12, title, new Vector2(gameSize.X / 2, 15) - titleSize / 2, Color.Red);

            // The footer shows how long the last GetPath call took.
            string copyright = pathFinder.milliseconds + " ms" + " | " + "Alex Example en Sam Sample - 2012";
            Vector2 copySize = font12.MeasureString(copyright);
            spriteBatch.DrawString(font12, copyright, new Vector2(gameSize.X/2, gameSize.Y-15) - copySize/2, Color.Red);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
