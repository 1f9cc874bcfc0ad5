/// <summary>
/// Shared enumerations for the match-three board and its UI: movement and elimination directions,
/// elimination shapes, block kinds, animation states for blocks, monsters and boxes, box event and
/// type codes, and tutorial step codes. Mouse input delegate signatures follow them. Enums with no
/// explicit values number from 0, and members after an explicit value count up from it.
/// </summary>
public enum Direction
{
    /// <summary>
    /// D_DOWN, D_LEFT and D_RIGHT follow as 2, 3 and 4.
    /// </summary>
    D_UP = 1,
    D_DOWN,
    D_LEFT,
    D_RIGHT
}

public enum EliminateDirection
{
    /// <summary>
    /// ED_NODIRECTION is 0, so a default-initialised value means no direction.
    /// </summary>
    ED_NODIRECTION, //没有方向  
    ED_UP,      //上  
    ED_DOWN,    //下  
    ED_LEFT,    //左  
    ED_RIGHT,   //右  
    ED_HOR,     //横方向  
    ED_VER,     //纵方向  
}

public enum EliminateType
{
    ET_NORMAL,      //普通类型  
    ET_CROSS,       //田字型  
    ET_COLOR,       //五消  
    ET_BOOM,        //3 X 3  
}

public enum BlockType
{
    BT_EMPTY,

    /// <summary>
    /// The six colours take values 1 to 6, and BT_BLOCK_INVALID is 7.
    /// </summary>
    BT_BLOCK_BLUE,
    BT_BLOCK_GREEN,
    BT_BLOCK_LIGHTBLUE,
    BT_BLOCK_PURPLE,
    BT_BLOCK_RED,
    BT_BLOCK_YELLOW,
    BT_BLOCK_INVALID,

    /// <summary>
    /// Special kinds jump to multiples of ten, which leaves gaps after the ordinary colours and
    /// between each special kind.
    /// </summary>
    BT_BLOCK_SPECIAL = 10,
    BT_BLOCK_BOOM = 20,
    BT_BLOCK_CROSS_H = 30,
    BT_BLOCK_CROSS_V = 40,
    BT_BLOCK_COLOR = 50,


    /// <summary>
    /// Prop blocks start at 80, and their members continue one by one from there.
    /// </summary>
    BT_BLOCK_PROP = 80,
    BT_BLOCK_FLOWER = 81,
    BT_BLOCK_RAINBOW = 82,
}

public enum BlockAnimation
{
    BA_NORMAL,
    BA_DOWN,
    BA_DEAD,    //死亡  
    BA_CLICK,   //点击  
    BA_WAKEN,   //被唤醒  
    BA_LANDING, //准备消除  
    BA_ROTATE,
    BA_HURT_U,  //上方受击  
    BA_HURT_D,  //下方  
    BA_HURT_R,  //右方  
    BA_HURT_L,  //左方  
};

public enum SpecialBlockType
{
    SBT_NORMAL,             //全是该类型是普通的  
    SBT_CROSS_H,            //横消  
    SBT_CROSS_V,            //竖消  
    SBT_CROSS_T,            //十字消  
    SBT_CROSS,              //田字消  
    SBT_COLOR,              //五消  
    SBT_BOOM_FIRST_3,       //第一代3消(3 X 3)  
    SBT_BOOM_SECOND_3,      //第二代3消(3 X 3)  
    SBT_BOOM_FIRST_5,       //第一代5消(3 X 3)  
    SBT_BOOM_SECOND_5,      //第二代5消(3 X 3)  
};

public enum MonsterAnimation
{
    MA_STAND,//站立  
    MA_AIDA,//被打  
};

public enum BoxAnimation
{
    BA_NORMAL,
    BA_CLICK_O,
    BA_OPEN,
    BA_OPENED,
    BA_CLICK,
    BA_STAND,
    BA_REMOVE,
    BA_MOVETOCENTER,
}

public enum BoxEventID
{
    /// <summary>
    /// Box event codes run from 1001 to 1008 with no gaps.
    /// </summary>
    BE_ATTACK = 1001,
    BE_STEAL = 1002,
    BE_SHIELD = 1003,

    BE_STAMINA = 1004,
    BE_GOLD = 1005,
    BE_DIAMOND = 1006,
    BE_GUARDIANPIECE = 1007,
    BE_GUARDIANTOKEN = 1008,
}

public enum BoxType
{
    BT_DAILY = 1,
    BT_NORMAL,
    BT_MONSTER
}

public enum NewbieType
{
    NT_ONESTEP = 1,
    NT_OPENBOX,
    NT_MOVEBLOCK,
}


/// <summary>
/// Drag handlers receive a movement vector, while the other three receive a position.
/// </summary>
public delegate void MouseDownEvent(UnityEngine.Vector2 mousePosition);
public delegate void MouseUpEvent(UnityEngine.Vector2 mousePosition);
public delegate void MouseDragEvent(UnityEngine.Vector2 dragVector);
public delegate void MouseClickEvent(UnityEngine.Vector2 mousePosition);
