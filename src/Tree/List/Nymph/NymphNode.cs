using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Tree.List.Enemy;
using Tree.Managers;
using Tree.List.Tree;

namespace Tree.List.Nymph{
   /// <summary>
   /// Base for fairy sprites; most state is static, so one set of lists, modes and textures is
   /// shared by every nymph.
   /// </summary>
   abstract class NymphNode{
      #region Members
      protected Vector3 momentum = Vector3.Zero; //current movement vector of the sprite
      protected int updateTime; //time elapsed since last loop

      protected Vector2 loc = Vector2.Zero; //sprite 2-D location

      protected bool carryingWater;          // confirm if the sprite is holding a water unit

      protected float speed;    //speed scaling factor
      protected float normSpeed;  //stores unchanged speed value

      const float speedConstant = .07f;   //speed tweak constant

      protected float shootCounter; // used to throttle shooting

      protected float angle; //current angle for display

      public Vector3 target = Vector3.Zero; //target location for movement

      /// <summary>
      /// Element 0 is treated as the player's sprite for view centring and friendly-fire checks.
      /// </summary>
      protected static List<NymphNode> nymphList;  //list to retain access to all sprites

      #region textures and sprite members
      protected int currentImage;     // index of current frame of animation
      
      protected static Texture2D[] nymphImage;  //array to hold all sprites
      protected static Texture2D waterDropImage;
      public bool calledToMomma;  //boolean to force sprites to come home if within the tree's radius
      public bool calledToFlock;
      public bool calledToAttackMode;  // boolean to let the leader refresh its attack
      static Vector2 spriteCenter;  //center of the current sprite
      static Rectangle viewRectangle = new Rectangle(0, 0, 0, 0); //used to determine the # of pix from the edge of the source location
      static Rectangle waterViewRectangle;  //used to determine the # of pix from the edge of the source location
      static Vector2 waterSpriteCenter; //center of the current water unit for release
      #endregion

      static Vector2 location = new Vector2();  //used to only create the location for scaling once

      #region Pixie Fire members

      protected float fireAngle;
      public bool fireAngleChanged;  //used for changing the direction of all the sprites when the view is manipulated
      protected static List<PixieDust> pixieDustList;
      #endregion Pixie Fire

      #region Targeting
      protected static List<EnemyNode> enemyList;  // list of flying enemies
      protected static List<LeafNode> leafList;   //list of leaf nodes
      /// <summary>
      /// Only one mode is meant to be on at a time; every toggle clears all modes first.
      /// </summary>
      protected static bool waterMode = true; //switches the sprites between fighting and gardening
      protected static bool attackMode = false;
      protected static bool dragonMode = false;
      protected static bool summonMode = false;
      protected static bool wanderMode = false;
      protected static bool multiMode = false;
      protected static bool defendMode = false;
      static protected float treeScaleFactor;  // used to scale up to the approximate leaf node's location
      protected static Vector2 targetHit;  // vector for moving the sprite near the enemy
      protected static Vector2 targetLocation;
      #endregion

      #region API Requirements

      public static global::Tree.Managers.Environment environment;
      protected static SpriteBatch spriteBatch;  // canvas to draw sprites
      protected static ContentManager content; //loading utility
      protected static int halfScreenWidth;  // used to scale the display 
      protected static int halfScreenHeight; // used to scale the display
      protected static Vector2 screenScale; // used to manage the screen view
      protected abstract void CheckBounds();  // used to prevent NymphNode from leaving the screen
      public abstract float Scale();
      public abstract void Rotate(float directionForce);
      public abstract void Rotate(float xValue, float yValue);
      public abstract void Update(GameTime gameTime);
      #endregion
      #endregion

      #region Constructor

      protected NymphNode()
      { }

      /// <summary>
      /// Each nymph must receive data about the original view of the window
      /// This is accomplished once in the Nymph controller because all nymphs are initialized there and 
      /// the necessary information will not change
      /// </summary>
      static public void Initialize(SpriteBatch spriteBatch, ContentManager content, int halfScreenWidth, int halfScreenHeight)
      {
         //load the sprites


         NymphNode.spriteBatch = spriteBatch;
         NymphNode.content = content;
         NymphNode.halfScreenWidth = halfScreenWidth;
         NymphNode.halfScreenHeight = halfScreenHeight;

         nymphImage = new Texture2D[1];
         nymphImage[0] = content.Load<Texture2D>("Content\\Picture\\nymphSprites\\treecartoonsprite");
         waterDropImage = content.Load<Texture2D>("Content\\Picture\\nymphSprites\\WaterDropShine");

         //initialize the sprite vectors and rectangles for all nymphs
         viewRectangle = new Rectangle(0, 0, nymphImage[0].Width, nymphImage[0].Height);
         spriteCenter = new Vector2(nymphImage[0].Width / 2, nymphImage[0].Height / 2);
         waterSpriteCenter = new Vector2(waterDropImage.Width / 2, waterDropImage.Height / 2);
         waterViewRectangle = new Rectangle(0, 0, waterDropImage.Width, waterDropImage.Height);
      }
      
      static public Vector2 SetScreenScale
      {
         set { screenScale = value; }
      }

      static public Vector2 TargetHit 
      { 
         set
         {
            targetHit = value;
            // Stores the target relative to the player's position at the moment it is set.
            targetLocation = targetHit - Environment.LevelBorders.playerLocation;
         }
      }

      public void Draw()
      {
         // Uses a shared static buffer, so Draw is not reentrant across nymphs.
         location = loc; //copy location because the location will change every time the view changes, but the sprite only has to do it once
         
         //scale the sprite location
         location -= nymphList[0].Location();  
         //magnify the sprite location
         location *= screenScale;  
         //move the sprite's location to make the player's sprite centered
         location.X += halfScreenWidth;
         location.Y += halfScreenHeight;

         // Sprites off screen are skipped entirely.
         if (location.X > 0 && location.X < (halfScreenWidth * 2) && location.Y < (halfScreenHeight * 2) && location.Y > 0)
         {
            //If the sprite is carrying a water drop, display the drop behind it first
            if (carryingWater)
            {
                  // The drop is drawn first at layer 1 so it sits behind the sprite.
                  spriteBatch.Draw(waterDropImage,
                 location, waterViewRectangle, Color.Aquamarine,
                 angle, waterSpriteCenter, screenScale * Scale() * 8, SpriteEffects.None, 1.0f);
            }
            spriteBatch.Draw(CurrentImage,
                 location, viewRectangle, Color.Orange,
                 angle, spriteCenter, Scale() * screenScale, SpriteEffects.None, 1);
         }
      }

      public Texture2D CurrentImage
      {
         get { return nymphImage[currentImage]; }
      }

      public void SetImages(Texture2D[] images)
      {
         nymphImage = images;
      }

      public virtual void SetFireAngle(float angle)
      {

      }

      public float FireAngle
      {

         get { return fireAngle; }
         set { fireAngle = value; }
      }

      public void PickUpWater()
      {
         carryingWater = true;
      }

      public void DropWater()
      {
         carryingWater = false;
         //used to display the dropped water particles on the tree
         //the combined constants are used to account for screen scale items 
         ArborVitae.waterParticles.AddParticle(new Vector3(loc.X / (15000 * Environment.LevelBorders.resolutionScale.X), -loc.Y / (15000 * Environment.LevelBorders.resolutionScale.Y), 0), Vector3.Zero);
      }

      public bool CarryingWater
      {
         get { return carryingWater; }
      }

      public Texture2D WaterDropImage
      {
         get { return waterDropImage; }
      }

      /// <summary>
      /// communicates the current enemy list
      /// static so it is only called once
      /// </summary>
      public void SetEnemyList(List<EnemyNode> enemyList)
      {
         NymphNode.enemyList = enemyList;
      }

      /// <summary>
      /// essential so each nymph has access to the whole nymph list
      /// static so it is only called once
      /// </summary>
      public void SetListRoot(List<NymphNode> list)
      {
         nymphList = list;
      }

      /// <summary>
      /// essential so each nymph has access to the pixie list for firing and clearing the list
      /// static so is only called once
      /// </summary>
      public void SetPixieList(List<PixieDust> list)
      {
         pixieDustList = list;
      }

      /// <summary>
      /// Get the angle, naturally
      /// </summary>
      public float Angle()
      {
         return angle;
      }

      /// <summary>
      /// Only used to control the velocity when targeting, or being chased
      /// The equation is just to offset the faster velocity which is determined by the elevation from the tree
      /// Having a certain momentum scales back the size of the sprite such that only sprites on the ground are at full resolution size
      /// </summary>
      public Vector2 ScreenScale()
      {
         // Above momentum 10 the sprite shrinks in proportion, e.g. momentum 20 gives .3 / 2 =
         // .15.
         if (momentum.Z > 10)
         {
            float ScreenScaleFactor = (float)(.3 / (momentum.Z / 10));
            return new Vector2(ScreenScaleFactor,ScreenScaleFactor);
         }
         else
            return new Vector2(.3f,.3f);
      }

      /// <summary>
      /// Handles the sprite's velocity and decays that velocity over time
      /// </summary>
      public void Movement(float force)
      {
         // Decays velocity by 3% per call before adding the new thrust.
         momentum *= .97f; 

         momentum.X += (float)(Math.Cos(angle) * force);
         momentum.Y += (float)(Math.Sin(angle) * force);
         momentum.Z = (float)(Math.Sqrt((momentum.X * momentum.X) + (momentum.Y * momentum.Y)));
         // Speeds below .1 are snapped to zero so the sprite comes to rest.
         if (momentum.Z < .1)
         {
            momentum.X = 0;
            momentum.Y = 0;
         }
         // Movement is scaled by elapsed time so speed does not depend on frame rate.
         loc.X += momentum.X * speed * (updateTime * speedConstant);
         loc.Y += momentum.Y * speed * (updateTime * speedConstant);
         CheckBounds();
      }

      /// <summary>
      /// Fire a small burst of pixie dust to hit an oncoming enemy
      /// </summary>
      public PixieDust Shoot()
      {
         // The sound plays even when the shot is throttled.
         ArborVitae.sound.Play("laser");  //make a nice pew pew
         //Burst is throttled by incrementing the counter on it's prep
         //if the counter is less than 1, shooting is not throttled
         if (shootCounter < 1)
         {
            // The counter must be lowered elsewhere before the next shot is allowed.
            shootCounter += 5;
            if(this == nymphList[0]) //if it's the player's sprite, it's unhealthy to shoot friends
               return new PixieDust(loc.X, loc.Y, fireAngle, momentum.X, momentum.Y, true);
            else
               return new PixieDust(loc.X, loc.Y, fireAngle, momentum.X, momentum.Y, false);
         }
         else
         {
            // A throttled call still returns a dust object, flagged for removal, so callers always
            // get non-null.
            PixieDust d = new PixieDust(-32222, 0, 0, 0, 0, false);
            d.removeFlag = true;
            return d;
         }
      }

      /// <summary>
      /// Fire a small burst of pixie dust to hit an oncoming enemy
      /// </summary>
      public PixieDust ShootMomentumLess()
      {
         //Burst is throttled by incrementing the counter on it's prep
         //if the counter is less than 1, shooting is not throttled
         if (shootCounter < 1)
         {
            shootCounter += 4;
            if (this == nymphList[0]) //if it's the player's sprite, it's unhealthy to shoot friends
               return new PixieDust(loc.X, loc.Y, fireAngle, 0, 0, true);
            else
               return new PixieDust(loc.X, loc.Y, fireAngle, 0, 0, false);
         }
         else
         {
            PixieDust d = new PixieDust(-32222, 0, 0, 0, 0, false);
            d.removeFlag = true;
            return d;
         }
      }

      /// <summary>
      /// The targetAngle argument is not used; the shot uses fireAngle.
      /// </summary>
      public PixieDust Shoot(float targetAngle)
      {
         //Burst is throttled by incrementing the counter on it's prep
         //if the counter is less than 1, shooting is not throttled
         if (shootCounter < 1)
         {
            shootCounter += 5;
            if (this == nymphList[0]) //if it's the player's sprite, it's unhealthy to shoot friends
               return new PixieDust(loc.X, loc.Y, fireAngle, momentum.X, momentum.Y, true);
            else
               return new PixieDust(loc.X, loc.Y, fireAngle, momentum.X, momentum.Y, false);
         }
         else
         {
            PixieDust d = new PixieDust(-32222, 0, 0, 0, 0, false);
            d.removeFlag = true;
            return d;
         }
      }

      /// <summary>
      /// Sprite's location non-scaled
      /// </summary>
      public Vector2 Location()
      {
         return loc;
      }

      /// <summary>
      /// Find the location of the leaf node nearest to the sprite
      /// </summary>
      protected Vector2 FindNearestNode()
      {
         float d;
         float closest = 10000000000;
         Vector2 toReturn = new Vector2();
         foreach (LeafNode node in leafList)
         {
            d = Vector2.Distance(node.getLocation(), loc);
            if (d < closest)
            {
               closest = d;
               toReturn = node.getLocation();
            }

         }
         return toReturn;
      }

      protected int FindNearestNodeIndex()
      {
         float d;
         float closest = 10000000000;
         Vector2 Location;
         int toReturn = -1;
         for(int  i = 0;i < leafList.Count();i++)
         {
            Location = leafList[i].getLocation();
            // Leaf coordinates have Y up and are scaled by treeScaleFactor to match sprite space.
            Location.Y *= -1;
            Location *= treeScaleFactor;
            d = Vector2.Distance(Location, loc);
            if (leafList[i].State != states.Dead && d < closest)
            {
               closest = d;
               leafList[i].getLocation();
               toReturn = i;
            }
         }
         // Returns -1 when every leaf is dead or the list is empty.
         return toReturn;
      }

      /// <summary>
      /// List needed so the nymph can pick up water if it's nearby it's target
      /// </summary>
      public void SetLeafList(List<LeafNode> leafList)
      {
         NymphNode.leafList = leafList;
      }

      /// <summary>
      /// used to scale the tree position so the fairies target the visible leaves and not the "center" of the tree
      /// </summary>
      public void SetTreeScaleFactor(float factor)
      {
         treeScaleFactor = factor;
      }

      public void SetEnvironment(global::Tree.Managers.Environment environment)
      {
         NymphNode.environment = environment;
      }

      #region Multiple Personality Disorder Modes
      #region toggleModes
      public void ToggleWanderMode()
      {
         if (wanderMode)
         {
            ClearModes();
         }
         else
         {
            ClearModes();
            wanderMode = true;
         }
      }

      public void ToggleWaterMode()
      {
         if (waterMode)
         {
            ClearModes();
         }
         else
         {
            ClearModes();
            waterMode = true;
         }
      }

      public void ToggleDragonMode()
      {
         if (dragonMode)
         {
            ClearModes();
            wanderMode = true; //revert back to wander mode after dragon is done
         }
         else
         {
            ClearModes();
            dragonMode = true;
         }
      }

      public void ToggleAttackMode()
      {
         if (attackMode)
         {
            ClearModes();
         }
         else
         {
            ClearModes();
            attackMode = true;
         }
      }

      public void ToggleSummonMode()
      {
         if (summonMode)
         {
            ClearModes();
            wanderMode = true;
         }
         else
         {
            ClearModes();
            summonMode = true;
         }
      }

      public void ToggleMultiMode()
      {
         if (multiMode)
         {
            ClearModes();
            wanderMode = true;
         }
         else
         {
            ClearModes();
            multiMode = true;
         }
      }

      public void ToggleDefendMode()
      {
         if (defendMode)
         {
            ClearModes();
            // Turning defend off leaves no mode active, unlike dragon, summon and multi, which
            // fall back to wander.
            defendMode = false;
         }
         else
         {
            ClearModes();
            defendMode = true;
         }
      }

      public void ClearModes()
      {
         attackMode = false;
         dragonMode = false;
         waterMode = false;
         wanderMode = false;
         multiMode = false;
         summonMode = false;
         defendMode = false;
      }
      #endregion

      #region getModes
      /// <summary>
      /// Intended only for the player sprite
      /// </summary>
      public bool MultiMode
      { get { return multiMode; } }

      public bool DragonMode
      { get { return dragonMode; } }

      public bool WaterMode
      {
         get { return waterMode == true; }
      }

      public bool WanderMode
      {
         get { return wanderMode == true; }
      }

      public bool DefendMode
      {
         get { return defendMode == true; }
      }

      public byte FlockMode
      {
         get
         {
            // Earlier checks win if several flags were ever set together.
            if (defendMode)
               return 1;
            else if (waterMode)
               return 4;
            else if (dragonMode)
               return 3;
            else if (multiMode || summonMode)
               return 2;
            else
               return 0;
         }
      }
      #endregion

      #endregion

      #region Player Sprite only items

      public float GetMomentumSum
      {
         get { return momentum.Z; }
      }

      public Vector3 GetMomentum
      {
         get { return momentum; }
      }

      public float GetSpeed
      {
         get { return speed; }
      }


      #endregion
      #endregion 
   }
}
