/*
 * Fills a set of LevelManager fields, one per editing situation, with InputHelpData objects. Each
 * object pairs upper-case action labels with the gamepad input and the keyboard-and-mouse
 * combination listed for each action. BuildHelpData does all of this with literal data, reads no
 * other state and returns nothing. For each field it creates a new object, then appends the
 * gamepad entries followed by the mouse entries. Because every field gets a fresh instance,
 * calling it again replaces the earlier objects instead of adding to them.
 */
using UnityEngine;

public partial class LevelManager : MonoBehaviour {
  /// <summary>
  /// Builds every set in one pass and must run before any code reads these fields, since until then
  /// they do not hold these objects. One mapping keeps the two schemes aligned throughout: A
  /// matches a bare lmb, X matches CTRL+lmb, B matches SHIFT+lmb, Y matches TAB, BUMPERS match Q/E
  /// or arrows_LR, TRIGGERS match arrows_UD, and RB/LB match SHIFT+E/SHIFT+Q. Keeping new entries
  /// on this mapping keeps the gamepad and keyboard lists of a set parallel.
  /// </summary>
  private void BuildHelpData() {
    // The set for sculpting without a tile offers only ADD TILE, the palette and the menu; the
    // sculpt, remove and height entries appear only in sculptWithTile below.
    sculptNoTile = new InputHelpData();
    sculptNoTile.AddGamepadEntry(GamePadInput.A, "ADD TILE");
    sculptNoTile.AddGamepadEntry(GamePadInput.Y, "PALLETTE");
    // START/MENU is added only as a gamepad entry, never as a mouse entry. In every set that has
    // it, the mouse list is therefore one entry shorter than the gamepad list, here three against
    // two.
    sculptNoTile.AddGamepadEntry(GamePadInput.START, "MENU");
    // AddMouseEntry takes the key or key combination first, the mouse button or arrow token second
    // and the label last. string.Empty marks whichever part is absent, so this is a bare left
    // click, and the next line is TAB with no button.
    sculptNoTile.AddMouseEntry(string.Empty, "lmb", "ADD TILE");
    sculptNoTile.AddMouseEntry("TAB", string.Empty, "PALLETTE");

    // With a tile present, B and SHIFT+lmb share SCULPT DOWN. RB/LB pair with SHIFT+E/SHIFT+Q, the
    // same height pairing the four liquid sets use.
    sculptWithTile = new InputHelpData();
    sculptWithTile.AddGamepadEntry(GamePadInput.A, "SCULPT UP");
    sculptWithTile.AddGamepadEntry(GamePadInput.B, "SCULPT DOWN");
    sculptWithTile.AddGamepadEntry(GamePadInput.X, "REMOVE");
    sculptWithTile.AddGamepadEntry(GamePadInput.RB, "RAISE");
    sculptWithTile.AddGamepadEntry(GamePadInput.LB, "LOWER");
    sculptWithTile.AddGamepadEntry(GamePadInput.Y, "PALLETTE");
    sculptWithTile.AddGamepadEntry(GamePadInput.START, "MENU");
    sculptWithTile.AddMouseEntry(string.Empty, "lmb", "SCULPT UP");
    // A modifier used with a click goes in the key argument and the button in the second argument.
    sculptWithTile.AddMouseEntry("SHIFT", "lmb", "SCULPT DOWN");
    sculptWithTile.AddMouseEntry("CTRL", "lmb", "REMOVE");
    // By contrast, a pure key chord is written as one '+'-joined string with an empty button part.
    sculptWithTile.AddMouseEntry("SHIFT+E", string.Empty, "RAISE");
    sculptWithTile.AddMouseEntry("SHIFT+Q", string.Empty, "LOWER");
    sculptWithTile.AddMouseEntry("TAB", string.Empty, "PALLETTE");

    // The water, lava, poison and mud sets share one shape: add on A/lmb, remove on X/CTRL+lmb,
    // and height on RB/LB and SHIFT+E/SHIFT+Q. None of them has a Y or TAB palette entry. Only the
    // material word in the labels differs, so keeping them in step means editing all four blocks.
    sculptWater = new InputHelpData();
    sculptWater.AddGamepadEntry(GamePadInput.A, "ADD WATER");
    sculptWater.AddGamepadEntry(GamePadInput.X, "REMOVE");
    sculptWater.AddGamepadEntry(GamePadInput.RB, "RAISE");
    sculptWater.AddGamepadEntry(GamePadInput.LB, "LOWER");
    sculptWater.AddGamepadEntry(GamePadInput.START, "MENU");
    sculptWater.AddMouseEntry(string.Empty, "lmb", "ADD WATER");
    sculptWater.AddMouseEntry("CTRL", "lmb", "REMOVE WATER");
    sculptWater.AddMouseEntry("SHIFT+E", string.Empty, "RAISE");
    sculptWater.AddMouseEntry("SHIFT+Q", string.Empty, "LOWER");

    sculptLava = new InputHelpData();
    sculptLava.AddGamepadEntry(GamePadInput.A, "ADD LAVA");
    sculptLava.AddGamepadEntry(GamePadInput.X, "REMOVE LAVA");
    sculptLava.AddGamepadEntry(GamePadInput.RB, "RAISE");
    sculptLava.AddGamepadEntry(GamePadInput.LB, "LOWER");
    sculptLava.AddGamepadEntry(GamePadInput.START, "MENU");
    sculptLava.AddMouseEntry(string.Empty, "lmb", "ADD LAVA");
    sculptLava.AddMouseEntry("CTRL", "lmb", "REMOVE LAVA");
    sculptLava.AddMouseEntry("SHIFT+E", string.Empty, "RAISE");
    sculptLava.AddMouseEntry("SHIFT+Q", string.Empty, "LOWER");

    sculptToxic = new InputHelpData();
    sculptToxic.AddGamepadEntry(GamePadInput.A, "ADD POISON");
    sculptToxic.AddGamepadEntry(GamePadInput.X, "REMOVE POISON");
    sculptToxic.AddGamepadEntry(GamePadInput.RB, "RAISE");
    sculptToxic.AddGamepadEntry(GamePadInput.LB, "LOWER");
    sculptToxic.AddGamepadEntry(GamePadInput.START, "MENU");
    sculptToxic.AddMouseEntry(string.Empty, "lmb", "ADD POISON");
    sculptToxic.AddMouseEntry("CTRL", "lmb", "REMOVE POISON");
    sculptToxic.AddMouseEntry("SHIFT+E", string.Empty, "RAISE");
    sculptToxic.AddMouseEntry("SHIFT+Q", string.Empty, "LOWER");

    sculptMud = new InputHelpData();
    sculptMud.AddGamepadEntry(GamePadInput.A, "ADD MUD");
    sculptMud.AddGamepadEntry(GamePadInput.X, "REMOVE MUD");
    sculptMud.AddGamepadEntry(GamePadInput.RB, "RAISE");
    sculptMud.AddGamepadEntry(GamePadInput.LB, "LOWER");
    sculptMud.AddGamepadEntry(GamePadInput.START, "MENU");
    sculptMud.AddMouseEntry(string.Empty, "lmb", "ADD MUD");
    sculptMud.AddMouseEntry("CTRL", "lmb", "REMOVE MUD");
    sculptMud.AddMouseEntry("SHIFT+E", string.Empty, "RAISE");
    sculptMud.AddMouseEntry("SHIFT+Q", string.Empty, "LOWER");

    // sculptPaint has the same three-gamepad, two-mouse shape as sculptNoTile, with PAINT TILE in
    // place of ADD TILE.
    sculptPaint = new InputHelpData();
    sculptPaint.AddGamepadEntry(GamePadInput.A, "PAINT TILE");
    sculptPaint.AddGamepadEntry(GamePadInput.Y, "PALLETTE");
    sculptPaint.AddGamepadEntry(GamePadInput.START, "MENU");
    sculptPaint.AddMouseEntry(string.Empty, "lmb", "PAINT TILE");
    sculptPaint.AddMouseEntry("TAB", string.Empty, "PALLETTE");

    // Set for placing a prop. Rotation is listed on BUMPERS and on the Q/E keys, whereas the sets
    // that carry DELETE PROP list rotation on arrows_LR instead.
    prop_OffProp = new InputHelpData();
    prop_OffProp.AddGamepadEntry(GamePadInput.A, "PLACE PROP");
    // A single GamePadInput value is passed for the bumper pair, matched on the keyboard side by
    // the two-key Q/E string, so one entry covers both directions.
    prop_OffProp.AddGamepadEntry(GamePadInput.BUMPERS, "ROTATE");    
    prop_OffProp.AddGamepadEntry(GamePadInput.Y, "PALLETTE");
    prop_OffProp.AddGamepadEntry(GamePadInput.START, "MENU");
    prop_OffProp.AddMouseEntry(string.Empty, "lmb", "PLACE PROP");
    prop_OffProp.AddMouseEntry("Q/E", string.Empty, "ROTATE");
    prop_OffProp.AddMouseEntry("TAB", string.Empty, "PALLETTE");

    // The eight sets from here to the decal sets form a grid. Static sets label A and lmb as
    // SWITCH VARIANT and Interactive sets label them EDIT PROP. Each comes plain, with
    // RAISE/LOWER, with ROTATE, or with both.
    prop_OnProp_Static = new InputHelpData();
    prop_OnProp_Static.AddGamepadEntry(GamePadInput.A, "SWITCH VARIANT");    
    prop_OnProp_Static.AddGamepadEntry(GamePadInput.X, "DELETE PROP");    
    prop_OnProp_Static.AddGamepadEntry(GamePadInput.Y, "PALLETTE");
    prop_OnProp_Static.AddGamepadEntry(GamePadInput.START, "MENU");
    prop_OnProp_Static.AddMouseEntry(string.Empty, "lmb", "SWITCH VARIANT");
    prop_OnProp_Static.AddMouseEntry("CTRL", "lmb", "DELETE PROP");
    prop_OnProp_Static.AddMouseEntry("TAB", string.Empty, "PALLETTE");

    prop_OnProp_StaticRaiseLower = new InputHelpData();
    prop_OnProp_StaticRaiseLower.AddGamepadEntry(GamePadInput.A, "SWITCH VARIANT");    
    prop_OnProp_StaticRaiseLower.AddGamepadEntry(GamePadInput.X, "DELETE PROP");     
    // Whenever RAISE/LOWER is offered, it is added as a TRIGGERS gamepad entry together with an
    // arrows_UD mouse entry, as in each RaiseLower variant.
    prop_OnProp_StaticRaiseLower.AddGamepadEntry(GamePadInput.TRIGGERS, "RAISE/LOWER");    
    prop_OnProp_StaticRaiseLower.AddGamepadEntry(GamePadInput.Y, "PALLETTE");
    prop_OnProp_StaticRaiseLower.AddGamepadEntry(GamePadInput.START, "MENU");
    prop_OnProp_StaticRaiseLower.AddMouseEntry(string.Empty, "lmb", "SWITCH VARIANT");
    prop_OnProp_StaticRaiseLower.AddMouseEntry("CTRL", "lmb", "DELETE PROP");
    // Arrow tokens go in the button argument with an empty key argument, the same slot that lmb
    // uses.
    prop_OnProp_StaticRaiseLower.AddMouseEntry(string.Empty, "arrows_UD", "RAISE/LOWER");
    prop_OnProp_StaticRaiseLower.AddMouseEntry("TAB", string.Empty, "PALLETTE");

    prop_OnProp_StaticRotate = new InputHelpData();
    prop_OnProp_StaticRotate.AddGamepadEntry(GamePadInput.A, "SWITCH VARIANT");    
    prop_OnProp_StaticRotate.AddGamepadEntry(GamePadInput.X, "DELETE PROP");    
    // ROTATE likewise arrives as a BUMPERS entry plus an arrows_LR mouse entry.
    prop_OnProp_StaticRotate.AddGamepadEntry(GamePadInput.BUMPERS, "ROTATE");    
    prop_OnProp_StaticRotate.AddGamepadEntry(GamePadInput.Y, "PALLETTE");
    prop_OnProp_StaticRotate.AddGamepadEntry(GamePadInput.START, "MENU");
    prop_OnProp_StaticRotate.AddMouseEntry(string.Empty, "lmb", "SWITCH VARIANT");
    prop_OnProp_StaticRotate.AddMouseEntry("CTRL", "lmb", "DELETE PROP");
    prop_OnProp_StaticRotate.AddMouseEntry(string.Empty, "arrows_LR", "ROTATE");
    prop_OnProp_StaticRotate.AddMouseEntry("TAB", string.Empty, "PALLETTE");

    // The combined variant holds both optional pairs, placed between DELETE PROP and the palette
    // entry, with ROTATE before RAISE/LOWER in both lists.
    prop_OnProp_StaticRotateRaiseLower = new InputHelpData();
    prop_OnProp_StaticRotateRaiseLower.AddGamepadEntry(GamePadInput.A, "SWITCH VARIANT");    
    prop_OnProp_StaticRotateRaiseLower.AddGamepadEntry(GamePadInput.X, "DELETE PROP");    
    prop_OnProp_StaticRotateRaiseLower.AddGamepadEntry(GamePadInput.BUMPERS, "ROTATE");    
    prop_OnProp_StaticRotateRaiseLower.AddGamepadEntry(GamePadInput.TRIGGERS, "RAISE/LOWER");    
    prop_OnProp_StaticRotateRaiseLower.AddGamepadEntry(GamePadInput.Y, "PALLETTE");
    prop_OnProp_StaticRotateRaiseLower.AddGamepadEntry(GamePadInput.START, "MENU");
    prop_OnProp_StaticRotateRaiseLower.AddMouseEntry(string.Empty, "lmb", "SWITCH VARIANT");
    prop_OnProp_StaticRotateRaiseLower.AddMouseEntry("CTRL", "lmb", "DELETE PROP");
    prop_OnProp_StaticRotateRaiseLower.AddMouseEntry(string.Empty, "arrows_LR", "ROTATE");
    prop_OnProp_StaticRotateRaiseLower.AddMouseEntry(string.Empty, "arrows_UD", "RAISE/LOWER");
    prop_OnProp_StaticRotateRaiseLower.AddMouseEntry("TAB", string.Empty, "PALLETTE");

    // Interactive counterpart of prop_OnProp_Static, with the same inputs and A and lmb labelled
    // EDIT PROP.
    prop_OnProp_Interactive = new InputHelpData();
    prop_OnProp_Interactive.AddGamepadEntry(GamePadInput.A, "EDIT PROP");
    prop_OnProp_Interactive.AddGamepadEntry(GamePadInput.X, "DELETE");
    prop_OnProp_Interactive.AddGamepadEntry(GamePadInput.Y, "PALLETTE");
    prop_OnProp_Interactive.AddGamepadEntry(GamePadInput.START, "MENU");
    prop_OnProp_Interactive.AddMouseEntry(string.Empty, "lmb", "EDIT PROP");
    prop_OnProp_Interactive.AddMouseEntry("CTRL", "lmb", "DELETE");
    prop_OnProp_Interactive.AddMouseEntry("TAB", string.Empty, "PALLETTE");

    prop_OnProp_InteractiveRaiseLower = new InputHelpData();
    prop_OnProp_InteractiveRaiseLower.AddGamepadEntry(GamePadInput.A, "EDIT PROP");    
    prop_OnProp_InteractiveRaiseLower.AddGamepadEntry(GamePadInput.X, "DELETE PROP");      
    prop_OnProp_InteractiveRaiseLower.AddGamepadEntry(GamePadInput.TRIGGERS, "RAISE/LOWER");    
    prop_OnProp_InteractiveRaiseLower.AddGamepadEntry(GamePadInput.Y, "PALLETTE");
    prop_OnProp_InteractiveRaiseLower.AddGamepadEntry(GamePadInput.START, "MENU");
    prop_OnProp_InteractiveRaiseLower.AddMouseEntry(string.Empty, "lmb", "EDIT PROP");
    prop_OnProp_InteractiveRaiseLower.AddMouseEntry("CTRL", "lmb", "DELETE PROP");
    prop_OnProp_InteractiveRaiseLower.AddMouseEntry(string.Empty, "arrows_UD", "RAISE/LOWER");
    prop_OnProp_InteractiveRaiseLower.AddMouseEntry("TAB", string.Empty, "PALLETTE");

    prop_OnProp_InteractiveRotate = new InputHelpData();
    prop_OnProp_InteractiveRotate.AddGamepadEntry(GamePadInput.A, "EDIT PROP");    
    prop_OnProp_InteractiveRotate.AddGamepadEntry(GamePadInput.X, "DELETE PROP");    
    prop_OnProp_InteractiveRotate.AddGamepadEntry(GamePadInput.BUMPERS, "ROTATE");    
    prop_OnProp_InteractiveRotate.AddGamepadEntry(GamePadInput.Y, "PALLETTE");
    prop_OnProp_InteractiveRotate.AddGamepadEntry(GamePadInput.START, "MENU");
    prop_OnProp_InteractiveRotate.AddMouseEntry(string.Empty, "lmb", "EDIT PROP");
    prop_OnProp_InteractiveRotate.AddMouseEntry("CTRL", "lmb", "DELETE PROP");
    prop_OnProp_InteractiveRotate.AddMouseEntry(string.Empty, "arrows_LR", "ROTATE");
    prop_OnProp_InteractiveRotate.AddMouseEntry("TAB", string.Empty, "PALLETTE");

    prop_OnProp_InteractiveRotateRaiseLower = new InputHelpData();
    prop_OnProp_InteractiveRotateRaiseLower.AddGamepadEntry(GamePadInput.A, "EDIT PROP");    
    prop_OnProp_InteractiveRotateRaiseLower.AddGamepadEntry(GamePadInput.X, "DELETE PROP");    
    prop_OnProp_InteractiveRotateRaiseLower.AddGamepadEntry(GamePadInput.BUMPERS, "ROTATE");    
    prop_OnProp_InteractiveRotateRaiseLower.AddGamepadEntry(GamePadInput.TRIGGERS, "RAISE/LOWER");    
    prop_OnProp_InteractiveRotateRaiseLower.AddGamepadEntry(GamePadInput.Y, "PALLETTE");
    prop_OnProp_InteractiveRotateRaiseLower.AddGamepadEntry(GamePadInput.START, "MENU");
    prop_OnProp_InteractiveRotateRaiseLower.AddMouseEntry(string.Empty, "lmb", "EDIT PROP");
    prop_OnProp_InteractiveRotateRaiseLower.AddMouseEntry("CTRL", "lmb", "DELETE PROP");
    prop_OnProp_InteractiveRotateRaiseLower.AddMouseEntry(string.Empty, "arrows_LR", "ROTATE");
    prop_OnProp_InteractiveRotateRaiseLower.AddMouseEntry(string.Empty, "arrows_UD", "RAISE/LOWER");
    prop_OnProp_InteractiveRotateRaiseLower.AddMouseEntry("TAB", string.Empty, "PALLETTE");

    // The decal sets reuse the rotate slots and the TRIGGERS/arrows_UD slots but give the vertical
    // pair two meanings: CHANGE SIZE for ground decals and RAISE/LOWER for wall decals. A and lmb
    // cycle variants instead of editing.
    prop_OnProp_DecalGround = new InputHelpData();
    prop_OnProp_DecalGround.AddGamepadEntry(GamePadInput.A, "CYCLE VARIANT");
    prop_OnProp_DecalGround.AddGamepadEntry(GamePadInput.X, "DELETE DECAL");
    prop_OnProp_DecalGround.AddGamepadEntry(GamePadInput.BUMPERS, "ROTATE");
    prop_OnProp_DecalGround.AddGamepadEntry(GamePadInput.TRIGGERS, "CHANGE SIZE");
    prop_OnProp_DecalGround.AddGamepadEntry(GamePadInput.Y, "PALLETTE");
    prop_OnProp_DecalGround.AddGamepadEntry(GamePadInput.START, "MENU");
    prop_OnProp_DecalGround.AddMouseEntry(string.Empty, "lmb", "CYCLE VARIANT");
    prop_OnProp_DecalGround.AddMouseEntry("CTRL", "lmb", "DELETE DECAL");
    prop_OnProp_DecalGround.AddMouseEntry(string.Empty, "arrows_LR", "ROTATE");
    prop_OnProp_DecalGround.AddMouseEntry(string.Empty, "arrows_UD", "CHANGE SIZE");
    prop_OnProp_DecalGround.AddMouseEntry("TAB", string.Empty, "PALLETTE");

    prop_OnProp_DecalWall = new InputHelpData();
    prop_OnProp_DecalWall.AddGamepadEntry(GamePadInput.A, "CYCLE VARIANT");
    prop_OnProp_DecalWall.AddGamepadEntry(GamePadInput.X, "DELETE DECAL");
    prop_OnProp_DecalWall.AddGamepadEntry(GamePadInput.BUMPERS, "ROTATE");
    prop_OnProp_DecalWall.AddGamepadEntry(GamePadInput.TRIGGERS, "RAISE/LOWER");
    prop_OnProp_DecalWall.AddGamepadEntry(GamePadInput.Y, "PALLETTE");
    prop_OnProp_DecalWall.AddGamepadEntry(GamePadInput.START, "MENU");
    prop_OnProp_DecalWall.AddMouseEntry(string.Empty, "lmb", "CYCLE VARIANT");
    prop_OnProp_DecalWall.AddMouseEntry("CTRL", "lmb", "DELETE DECAL");
    prop_OnProp_DecalWall.AddMouseEntry(string.Empty, "arrows_LR", "ROTATE");
    prop_OnProp_DecalWall.AddMouseEntry(string.Empty, "arrows_UD", "RAISE/LOWER");
    prop_OnProp_DecalWall.AddMouseEntry("TAB", string.Empty, "PALLETTE");

    // Bridge and step sets come in placement and removal pairs. Both halves keep rotation on
    // BUMPERS and Q/E.
    prop_OffBridge = new InputHelpData();
    prop_OffBridge.AddGamepadEntry(GamePadInput.A, "CREATE BRIDGE");    
    prop_OffBridge.AddGamepadEntry(GamePadInput.BUMPERS, "ROTATE");    
    prop_OffBridge.AddGamepadEntry(GamePadInput.Y, "PALLETTE");
    prop_OffBridge.AddGamepadEntry(GamePadInput.START, "MENU");
    prop_OffBridge.AddMouseEntry(string.Empty, "lmb", "CREATE BRIDGE");
    prop_OffBridge.AddMouseEntry("Q/E", string.Empty, "ROTATE");
    prop_OffBridge.AddMouseEntry("TAB", string.Empty, "PALLETTE");

    // The removal set has no A or lmb entry; X and CTRL+lmb are its only action besides rotation,
    // palette and menu.
    prop_OnBridge = new InputHelpData();   
    prop_OnBridge.AddGamepadEntry(GamePadInput.X, "REMOVE");    
    prop_OnBridge.AddGamepadEntry(GamePadInput.BUMPERS, "ROTATE");    
    prop_OnBridge.AddGamepadEntry(GamePadInput.Y, "PALLETTE");
    prop_OnBridge.AddGamepadEntry(GamePadInput.START, "MENU");
    prop_OnBridge.AddMouseEntry("CTRL", "lmb", "REMOVE");
    prop_OnBridge.AddMouseEntry("Q/E", string.Empty, "ROTATE");
    prop_OnBridge.AddMouseEntry("TAB", string.Empty, "PALLETTE");

    // The step pair repeats the bridge pair's inputs exactly, with step labels.
    prop_OffSteps = new InputHelpData();
    prop_OffSteps.AddGamepadEntry(GamePadInput.A, "PLACE STEPS");   
    prop_OffSteps.AddGamepadEntry(GamePadInput.BUMPERS, "ROTATE");    
    prop_OffSteps.AddGamepadEntry(GamePadInput.Y, "PALLETTE");
    prop_OffSteps.AddGamepadEntry(GamePadInput.START, "MENU");
    prop_OffSteps.AddMouseEntry(string.Empty, "lmb", "PLACE STEPS");
    prop_OffSteps.AddMouseEntry("Q/E", string.Empty, "ROTATE");
    prop_OffSteps.AddMouseEntry("TAB", string.Empty, "PALETTE");

    prop_OnSteps = new InputHelpData();   
    prop_OnSteps.AddGamepadEntry(GamePadInput.X, "REMOVE STEPS");    
    prop_OnSteps.AddGamepadEntry(GamePadInput.BUMPERS, "ROTATE");    
    prop_OnSteps.AddGamepadEntry(GamePadInput.Y, "PALLETTE");
    prop_OnSteps.AddGamepadEntry(GamePadInput.START, "MENU");
    prop_OnSteps.AddMouseEntry("CTRL", "lmb", "REMOVE STEPS");
    prop_OnSteps.AddMouseEntry("Q/E", string.Empty, "ROTATE");
    prop_OnSteps.AddMouseEntry("TAB", string.Empty, "PALETTE");

    // The connect set has only two actions and, unlike the placement and edit sets, no START/MENU
    // or palette entry. B and SHIFT+lmb are labelled CANCEL, so its gamepad and mouse lists are
    // the same length.
    prop_InteractConnectMode = new InputHelpData();
    prop_InteractConnectMode.AddGamepadEntry(GamePadInput.A, "CONNECT");
    prop_InteractConnectMode.AddGamepadEntry(GamePadInput.B, "CANCEL");
    prop_InteractConnectMode.AddMouseEntry(string.Empty, "lmb", "CONNECT");
    prop_InteractConnectMode.AddMouseEntry("SHIFT", "lmb", "CANCEL");

    // The plain and _Rotate enemy sets differ only by the ROTATE pair. Here that pair uses Q/E on
    // the keyboard side rather than arrows_LR.
    entityEnemies_OnEnemy = new InputHelpData();
    entityEnemies_OnEnemy.AddGamepadEntry(GamePadInput.A, "EDIT");
    entityEnemies_OnEnemy.AddGamepadEntry(GamePadInput.X, "DELETE");
    entityEnemies_OnEnemy.AddGamepadEntry(GamePadInput.Y, "PALETTE");
    entityEnemies_OnEnemy.AddGamepadEntry(GamePadInput.START, "MENU");
    entityEnemies_OnEnemy.AddMouseEntry(string.Empty, "lmb", "EDIT");
    entityEnemies_OnEnemy.AddMouseEntry("CTRL", "lmb", "DELETE");
    entityEnemies_OnEnemy.AddMouseEntry("TAB", string.Empty, "PALETTE");

    entityEnemies_OnEnemy_Rotate = new InputHelpData();
    entityEnemies_OnEnemy_Rotate.AddGamepadEntry(GamePadInput.A, "EDIT");
    entityEnemies_OnEnemy_Rotate.AddGamepadEntry(GamePadInput.X, "DELETE");
    entityEnemies_OnEnemy_Rotate.AddGamepadEntry(GamePadInput.BUMPERS, "ROTATE");
    entityEnemies_OnEnemy_Rotate.AddGamepadEntry(GamePadInput.Y, "PALETTE");
    entityEnemies_OnEnemy_Rotate.AddGamepadEntry(GamePadInput.START, "MENU");
    entityEnemies_OnEnemy_Rotate.AddMouseEntry(string.Empty, "lmb", "EDIT");
    entityEnemies_OnEnemy_Rotate.AddMouseEntry("CTRL", "lmb", "DELETE");
    entityEnemies_OnEnemy_Rotate.AddMouseEntry("Q/E", string.Empty, "ROTATE");
    entityEnemies_OnEnemy_Rotate.AddMouseEntry("TAB", string.Empty, "PALETTE");    

    // On an empty spot the enemy set offers only PLACE, the palette and the menu.
    entityEnemies_OffEnemy = new InputHelpData();
    entityEnemies_OffEnemy.AddGamepadEntry(GamePadInput.A, "PLACE");    
    entityEnemies_OffEnemy.AddGamepadEntry(GamePadInput.Y, "PALETTE");
    entityEnemies_OffEnemy.AddGamepadEntry(GamePadInput.START, "MENU");
    entityEnemies_OffEnemy.AddMouseEntry(string.Empty, "lmb", "PLACE");    
    entityEnemies_OffEnemy.AddMouseEntry("TAB", string.Empty, "PALETTE");
    
    // Like the connect set, the path-editing set lists no menu or palette. X and CTRL+lmb remove a
    // point, and B and SHIFT+lmb are labelled BACK.
    entityEnemyPath = new InputHelpData();
    entityEnemyPath.AddGamepadEntry(GamePadInput.A, "ADD POINT");
    entityEnemyPath.AddGamepadEntry(GamePadInput.X, "REMOVE POINT");
    entityEnemyPath.AddGamepadEntry(GamePadInput.B, "BACK");
    entityEnemyPath.AddMouseEntry(string.Empty, "lmb", "ADD POINT");
    entityEnemyPath.AddMouseEntry("CTRL", "lmb", "REMOVE POINT");
    entityEnemyPath.AddMouseEntry("SHIFT", "lmb", "BACK");

    // Two rotations are split across the input pairs: BUMPERS and bare arrows_LR for the player,
    // TRIGGERS and SHIFT+arrows_LR for the camera.
    entityPlayerSpawn_OnSpawn = new InputHelpData();
    entityPlayerSpawn_OnSpawn.AddGamepadEntry(GamePadInput.A, "MOVE SPAWN POINT");    
    entityPlayerSpawn_OnSpawn.AddGamepadEntry(GamePadInput.BUMPERS, "CHANGE PLAYER START ROTATION");
    entityPlayerSpawn_OnSpawn.AddGamepadEntry(GamePadInput.TRIGGERS, "CHANGE CAMERA START ROTATION");
    entityPlayerSpawn_OnSpawn.AddGamepadEntry(GamePadInput.START, "MENU");
    entityPlayerSpawn_OnSpawn.AddMouseEntry(string.Empty, "lmb", "MOVE SPAWN POINT");
    entityPlayerSpawn_OnSpawn.AddMouseEntry(string.Empty, "arrows_LR", "CHANGE PLAYER START ROTATION");
    // On the mouse side the two rotations share one arrow token and differ only by the SHIFT
    // modifier.
    entityPlayerSpawn_OnSpawn.AddMouseEntry("SHIFT", "arrows_LR", "CHANGE CAMERA START ROTATION");

    // The spawn, finish, NPC, checkpoint and logic-node placement sets each have one action on
    // A/lmb plus MENU on the gamepad only, giving two gamepad entries against one mouse entry.
    entityPlayerSpawn_OffSpawn = new InputHelpData();
    entityPlayerSpawn_OffSpawn.AddGamepadEntry(GamePadInput.A, "MOVE SPAWN POINT");
    entityPlayerSpawn_OffSpawn.AddGamepadEntry(GamePadInput.START, "MENU");
    entityPlayerSpawn_OffSpawn.AddMouseEntry(string.Empty, "lmb", "MOVE SPAWN POINT");

    entityPlayerFinish = new InputHelpData();
    entityPlayerFinish.AddGamepadEntry(GamePadInput.A, "MOVE FINISH POINT");
    entityPlayerFinish.AddGamepadEntry(GamePadInput.START, "MENU");
    entityPlayerFinish.AddMouseEntry(string.Empty, "lmb", "MOVE FINISH POINT");

    entityNPC_Off = new InputHelpData();
    entityNPC_Off.AddGamepadEntry(GamePadInput.A, "PLACE NPC");
    entityNPC_Off.AddGamepadEntry(GamePadInput.START, "MENU");
    entityNPC_Off.AddMouseEntry(string.Empty, "lmb", "PLACE NPC");

    // The NPC edit sets list ROTATE on arrows_LR, and neither has a palette entry.
    entityNPC_On = new InputHelpData();
    entityNPC_On.AddGamepadEntry(GamePadInput.A, "EDIT");
    entityNPC_On.AddGamepadEntry(GamePadInput.X, "DELETE");
    entityNPC_On.AddGamepadEntry(GamePadInput.BUMPERS, "ROTATE");
    entityNPC_On.AddGamepadEntry(GamePadInput.START, "MENU");
    entityNPC_On.AddMouseEntry(string.Empty, "lmb", "EDIT");
    entityNPC_On.AddMouseEntry("CTRL", "lmb", "DELETE");
    entityNPC_On.AddMouseEntry(string.Empty, "arrows_LR", "ROTATE");

    // The Height variant adds the TRIGGERS/arrows_UD RAISE/LOWER pair after ROTATE.
    entityNPCHeight_On = new InputHelpData();
    entityNPCHeight_On.AddGamepadEntry(GamePadInput.A, "EDIT");
    entityNPCHeight_On.AddGamepadEntry(GamePadInput.X, "DELETE");
    entityNPCHeight_On.AddGamepadEntry(GamePadInput.BUMPERS, "ROTATE");
    entityNPCHeight_On.AddGamepadEntry(GamePadInput.TRIGGERS, "RAISE/LOWER");
    entityNPCHeight_On.AddGamepadEntry(GamePadInput.START, "MENU");
    entityNPCHeight_On.AddMouseEntry(string.Empty, "lmb", "EDIT");
    entityNPCHeight_On.AddMouseEntry("CTRL", "lmb", "DELETE");
    entityNPCHeight_On.AddMouseEntry(string.Empty, "arrows_LR", "ROTATE");
    entityNPCHeight_On.AddMouseEntry(string.Empty, "arrows_UD", "RAISE/LOWER");

    entityCheckpoint_Off = new InputHelpData();
    entityCheckpoint_Off.AddGamepadEntry(GamePadInput.A, "PLACE CHECKPOINT");    
    entityCheckpoint_Off.AddGamepadEntry(GamePadInput.START, "MENU");
    entityCheckpoint_Off.AddMouseEntry(string.Empty, "lmb", "PLACE CHECKPOINT");

    // Like the bridge and step removal sets, this set has no A/lmb entry. Removal on X or CTRL+lmb
    // is its only action besides MENU.
    entityCheckpoint_On = new InputHelpData();
    entityCheckpoint_On.AddGamepadEntry(GamePadInput.X, "REMOVE CHECKPOINT");
    entityCheckpoint_On.AddGamepadEntry(GamePadInput.START, "MENU");
    entityCheckpoint_On.AddMouseEntry("CTRL", "lmb", "REMOVE CHECKPOINT");

    logicNode_Off = new InputHelpData();
    logicNode_Off.AddGamepadEntry(GamePadInput.A, "PLACE LOGIC NODE");
    logicNode_Off.AddGamepadEntry(GamePadInput.START, "MENU");
    logicNode_Off.AddMouseEntry(string.Empty, "lmb", "PLACE LOGIC NODE");    

    // The last set built has EDIT and DELETE on the usual A/lmb and X/CTRL+lmb inputs. Like the
    // other logic and checkpoint sets, it has no palette entry.
    logicNode_On = new InputHelpData();
    logicNode_On.AddGamepadEntry(GamePadInput.A, "EDIT");
    logicNode_On.AddGamepadEntry(GamePadInput.X, "DELETE");
    logicNode_On.AddGamepadEntry(GamePadInput.START, "MENU");
    logicNode_On.AddMouseEntry(string.Empty, "lmb", "EDIT");
    logicNode_On.AddMouseEntry("CTRL", "lmb", "DELETE");   
  }
}
