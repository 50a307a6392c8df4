namespace rogue
{
    /// <summary>
    /// Terrain of a tile. Stored as one byte in map and save files, so the order is part of the
    /// file format; Empty is the zero value a new Tile starts with.
    /// </summary>
    public enum TileType { Empty, Floor, HorizontalWall, VerticalWall, Door, Passage, PassageJunction }

    /// <summary>
    /// What stands on a tile. Stored as one byte in save files; Nothing is the zero value.
    /// </summary>
    public enum CoveredBy { Nothing, Player, Monster, Staircase, Weapon, Armor, Potion, Ring, Scroll, Gold, Food }

    /// <summary>
    /// The first five values are the item kinds that StaticItems.GetRandomItem draws from 0..4;
    /// gold and food are placed by the level itself.
    /// </summary>
    public enum ItemType { Weapon, Armor, Potion, Ring, Scroll, Gold, Food }

    public enum UseType { None }

    /// <summary>
    /// A monster's letter: the lower-case name is its sprite name, the upper-case name its ASCII
    /// glyph.
    /// </summary>
    public enum MonsterType { A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    public enum directions { north, east, south, west }

    public enum StaircaseDirection { Down }

    /// <summary>
    /// Character creation lists these names as menu options, so option N is value N; Random is
    /// last because the random pick draws every value before it.
    /// </summary>
    public enum Race { Human, Elf, Orc, Random }

    public enum Gender { Male, Female, Random }

    public enum Occupation { rogue, Random }

    /// <summary>
    /// Stored as one byte in controls.dat; the options menu lists them in this order.
    /// </summary>
    public enum ControllingDevice { GamePad, USBKeyboard, ChatPad }

    public enum GameSound
    {
        HitMonster, Die, EquipWeaponOrArmor, TookDamage, BringUpInventory, MenuMove, MenuSelection,
        CollectItem, DrinkPotion, EquipRing, ReadScroll, GoDownStairs, AttackMissed, LevelUp,
        MenuSelectionAlt1, TextPrint, Eat
    }

    public enum GameMusic { Menu, Game }

    /// <summary>
    /// Stored as one byte in color.dat, like the other preferences.
    /// </summary>
    public enum Vignette { On, Off }

    public enum MessageDisplayFont { Readable, Retro }

    public enum WhyCantIBuyGame { ProfileNotSignedIn, NotConnectedToLIVE, DoesNotHavePrivileges }

    /// <summary>
    /// Returned by StorageComponent.GetStorageState; only IsReady lets a save or load go ahead.
    /// </summary>
    public enum StorageDeviceState { IsNull, IsRequested, IsCancelled, IsDisconnected, IsReady }
}
