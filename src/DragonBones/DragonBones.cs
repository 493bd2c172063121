using System;

namespace DragonBones {
    /// <summary>
    /// @otherLanguage zh_CN
    /// @language zh_CN
    /// 显示对象类型。
    /// @see dragonBones.DBObject#display
    /// @version DragonBones 3.0
    /// </summary>
    public enum DisplayType {
        /// <summary>
        /// None is -1, so a zero-initialised field reads as Image, not None.
        /// </summary>
        None = -1,
        /// <summary>
        /// @otherLanguage zh_CN
        /// @language zh_CN
        /// 该类型的显示对象为图片类型的显示对象。
        /// @version DragonBones 3.0
        /// </summary>
        Image = 0,
        /// <summary>
        /// @otherLanguage zh_CN
        /// @language zh_CN
        /// 该类型的显示对象为骨骼类型的显示对象。
        /// @version DragonBones 3.0
        /// </summary>
        Armature = 1,
        Mesh = 2,
        BoundingBox = 3,
    }

    /// <summary>
    /// None is -1 here too, so default(BoundingBoxType) is Rectangle.
    /// </summary>
    public enum BoundingBoxType
    {
        None = -1,
        Rectangle = 0,
        Ellipse = 1,
        Polygon = 2,
    }

    /// <summary>
    /// @otherLanguage zh_CN
    /// @language zh_CN
    /// 骨骼的类型。
    /// @version DragonBones 3.0
    /// </summary>
    public enum ArmatureType {
        /// <summary>
        /// @language zh_CN
        /// 空。
        /// @version DragonBones 4.5
        /// </summary>
        None = -1,
        /// <summary>
        /// @otherLanguage zh_CN
        /// @language zh_CN
        /// 以骨骼结构渲染的骨骼类型。
        /// @version DragonBones 3.0
        /// </summary>
        Armature = 0,
        /// <summary>
        /// @otherLanguage zh_CN
        /// @language zh_CN
        /// 以动画形式渲染的骨骼类型。
        /// @version DragonBones 3.0
        /// </summary>
        MovieClip = 1,

        /// <summary>
        /// @language zh_CN
        /// 舞台类型，作为舞台的根骨架，仅支持相对坐标体系。
        /// @version DragonBones 5.0
        /// </summary>
        Stage = 2,
    }

    /// <summary>
    /// Unlike the display and bounding-box enums, None is 0 here and is the default.
    /// </summary>
    public enum OffsetMode
    {
        None = 0,
        Additive = 1,
        Override = 2,
    }

    /// <summary>
    /// @private
    /// 动画混合时域名字。
    /// </summary>
    public enum AnimationFadeOutMode {
        /// <summary>
        /// Values are a plain sequence, not flags: SameLayerAndGroup equals SameLayer | SameGroup,
        /// but Single (5) also equals All | SameLayer.
        /// </summary>
        None = 0,
        SameLayer = 1,
        SameGroup = 2,
        SameLayerAndGroup = 3,
        All = 4,
        Single = 5,
    }

    /// <summary>
    /// Values 1 to 9 name no member, so casting an int in that range yields an unnamed value.
    /// </summary>
    public enum ActionType {
        Play = 0,
        Frame = 10,
        Sound = 11,
    }

    /// <summary>
    /// clock has a setter, so an implementation must allow its WorldClock to be replaced after
    /// creation.
    /// </summary>
    public interface IAnimatable {
        void AdvanceTime(float passedTime);
        WorldClock clock { get; set; }
    }

    /// <summary>
    /// Internal, so code outside this assembly cannot name these states.
    /// </summary>
    internal enum TweenState {
        None = 0,
        Once = 1,
        Always = 2,
    }

    public enum TweenType {
        None = 0,
        Line = 1,
        Curve = 2,
        QuadIn = 3,
        QuadOut = 4,
        QuadInOut = 5,
    }

    /// <summary>
    /// SortByZ is 0, so it is the mode when none is set.
    /// </summary>
    public enum SortingMode {
        SortByZ = 0,
        SortByOrder = 1,
    }

    /// <summary>
    /// Values are single bits that combine with |, e.g. Left | Top is 5; InSide 0 means no bit set.
    /// Without [Flags], ToString on a combined code prints the number.
    /// </summary>
    enum OutCode {
        InSide = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8
    }

    /// <summary>
    /// type names the event and eventObject carries its payload typed as T.
    /// </summary>
    public delegate void ListenerDelegate<T>(string type, T eventObject);
}
