/*
 * Holds the park's art in one lazily made object: the first read of Assets.i builds it and passes
 * it to BlankArt.Fill, and every later read returns that same object. Sprites for environment
 * objects, research icons, building icons and chat bubbles sit in four nested classes. Materials,
 * other sprites and textures sit on the object itself. The sprite-sheet textures get their fixed
 * pixel sizes from field initializers, which run inside new Assets(), before BlankArt.Fill sees
 * the object.
 */
using UnityEngine;

namespace BattleRoyaleTycoon {
    /// <summary>
    /// The park's art. Every field is a blank placeholder; the sprite sheets that the code reads
    /// pixels from are blank textures of the size of the cells it reads.
    /// </summary>
    public class Assets {

        /// <summary>
        /// Backing field for i; stays null until the first read.
        /// </summary>
        private static Assets _i;
        public static Assets i {
            get {
                // The object is filled right after it is built and before it is returned, so no
                // caller gets it unfilled.
                if (_i == null) {
                    _i = new Assets();
                    BlankArt.Fill(_i);
                }
                return _i;
            }
        }

        /// <summary>
        /// Reached through the environmentObjects field below, as in
        /// Assets.i.environmentObjects.s_Tree.
        /// </summary>
        public class EnvironmentObjects {
            public Sprite s_Barrel, s_Bottle, s_Bush_Down, s_Bush_Right, s_Cone, s_Crate, s_Fence, s_Fence_2, s_Fence_Vertical,
                s_Flag, s_Flag_2, s_FlowerGarden, s_FlowerPot, s_FlowerPot_2, s_FlowerPot_3, s_FlowerPot_4, s_Fountain,
                s_GrassGarden, s_Lamp, s_Lamp_2, s_Lamp_3, s_Lamp_4, s_Pole, s_Pole_2, s_Statue, s_Tree, s_Tree_2;
        }

        public class ResearchIcons {
            public Sprite ResearchSpeed_2, ResearchSpeed_3, ResearchSpeed_4, s_AgilityTarget, s_Arena_BR_Large, s_Arena_BR_Medium,
                s_Arena_CTF_Large, s_Arena_CTF_Medium, s_Arena_CTF_Small, s_Arena_Duel_Medium, s_Arena_TDM_Large, s_Arena_TDM_Medium,
                s_DuelShowdown, s_ParkSize, s_ParkSize_2, s_ParkSize_3, s_Pistol_2, s_Pistol_3, s_Rifle_2, s_Rifle_3, s_Shotgun_2, s_Shotgun_3;
        }

        public class BuildingIconAssets {
            public Sprite agilityTargetIcon, arenaBRIcon, arenaCTFIcon, arenaDuelIcon, arenaTDMIcon, bathroomIcon, drinkKioskIcon,
                duelShowdownIcon, foodKioskIcon, laboratoryIcon, shootingRangeIcon, targetPracticeIcon, warehouseIcon, workshopIcon;
        }

        public class ChatBubbleAssets {
            public Sprite cheeseBurgerIcon, happinessAngryIcon, happinessHappyIcon, happinessNeutralIcon, questionIcon, waterIcon, moneyIcon;
        }

        /// <summary>
        /// The four group fields have no initializer here, so they stay null unless something else
        /// sets them, such as BlankArt.Fill.
        /// </summary>
        public EnvironmentObjects environmentObjects;
        public ResearchIcons researchIcons;
        public BuildingIconAssets buildingIconAssets;
        public ChatBubbleAssets chatBubbleAssets;

        public Material m_ArenaWallChest_Face, m_ArenaWallChest_Top, m_ArenaWallHigh_Face, m_ArenaWallHigh_Top, m_Black,
            m_GuestSpriteSheet, m_RedYellowGreen_Gradient, m_SquareDiagonalDashes_RedBlue, m_WallWhite_FrontFace, m_WallWhite_TopFace,
            m_Wall_Border, m_Wall_FrontFace, m_Wall_TopFace, m_WeaponTracer, m_White, m_WorkerSpriteSheet;

        public Sprite s_ArenaBase, s_ArenaFlag, s_ArenaGuestTeam, s_ArenaPlacedItemShadow, s_BackgroundGrassTiles,
            s_BuildingEntranceBanner, s_BuildingEntranceFloor_Down, s_BuildingEntranceFloor_Up, s_BuildingEntrancePillar,
            s_BuildingExitPillar, s_ChatBubble, s_Cross_Painted, s_Flash, s_Flashbang, s_FragGrenade, s_GroundPebbles, s_HealthPack,
            s_ItemSlot, s_Pistol, s_Pistol_2, s_Pistol_3, s_QuadrantGrid, s_Rifle, s_Rifle_2, s_Rifle_3, s_Shotgun, s_Shotgun_2,
            s_Shotgun_3, s_SquareDiagonalDashes, s_Stunned_1, s_Stunned_2, s_Stunned_3, s_Stunned_4, s_WaitingQueueFlagBackground,
            s_WaitingQueueFloor, s_WaitingQueueFloor_DL, s_WaitingQueueFloor_DR, s_WaitingQueueFloor_LR, s_WaitingQueueFloor_UD,
            s_WaitingQueueFloor_UL, s_WaitingQueueFloor_UR, s_WaitingQueuePole, s_WaitingQueuePoleSmall, s_WaitingQueueSideFence,
            s_WaitingQueueSideFence_DL_Lower, s_WaitingQueueSideFence_DL_Upper, s_WaitingQueueSideFence_DR_Lower,
            s_WaitingQueueSideFence_DR_Upper, s_WaitingQueueSideFence_UL_Lower, s_WaitingQueueSideFence_UL_Upper,
            s_WaitingQueueSideFence_UR_Lower, s_WaitingQueueSideFence_UR_Upper, s_White;

        /// <summary>
        /// No initializer, unlike the sheets below: these stay null until set elsewhere.
        /// </summary>
        public Texture2D t_BattleRoyaleCircle, t_GuestSpriteSheet_1, t_GuestSpriteSheet_2, t_GuestSpriteSheet_3, t_GuestSpriteSheet_4,
            t_GuestSpriteSheet_5;

        // Sheets of 128 px cells: three directions across, eight variants up.
        public Texture2D t_spritesheetHead = new Texture2D(384, 128);
        /// <summary>
        /// Same 384 x 128 size as t_spritesheetHead, so the same cell coordinates cover the same
        /// pixel rectangle in both.
        /// </summary>
        public Texture2D t_spritesheetHead_SkinMask = new Texture2D(384, 128);
        public Texture2D t_spritesheet_Worker_Body = new Texture2D(384, 128);
        /// <summary>
        /// 384 / 128 = 3 columns and 1024 / 128 = 8 rows, so a row index from 0 to 7 picks one of
        /// the eight variants.
        /// </summary>
        public Texture2D t_spritesheetHair = new Texture2D(384, 1024);
        public Texture2D t_spritesheetBeard = new Texture2D(384, 1024);
        public Texture2D t_spritesheet_Guest_Body = new Texture2D(384, 1024);
        public Texture2D t_GuestSpriteSheet_Base = new Texture2D(512, 512);
        public Texture2D t_WorkerSpriteSheet_Base = new Texture2D(512, 512);
        // Weapon sheets: one row of 128 px per weapon tier.
        public Texture2D t_PistolSpriteSheet = new Texture2D(128, 384);
        /// <summary>
        /// The shotgun sheet is 256 px wide, two 128 px cells per tier row, against 128 (one cell)
        /// for the pistol and 384 (three) for the rifle. All three are 384 high, so 384 / 128 = 3
        /// tier rows.
        /// </summary>
        public Texture2D t_ShotgunSpriteSheet = new Texture2D(256, 384);
        public Texture2D t_RifleSpriteSheet = new Texture2D(384, 384);
    }
}
