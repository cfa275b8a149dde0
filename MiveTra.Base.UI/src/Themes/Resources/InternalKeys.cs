/*
 * Hands out WPF ComponentResourceKey objects, one per resource id, each built lazily and then
 * cached, so code and XAML can refer to a themed resource through a static property instead of
 * building its key by hand. Every public property reads its own private field. Only while that
 * field is still null does it create a key from an owner type and a string id and store it; it
 * then returns the stored key. The fields are the only shared state and no property reads
 * another's field, so there is no call order to keep. A lookup succeeds only where some resource
 * dictionary holds an entry under an equal key, meaning one with the same owner type and the same
 * id string.
 */
using System.Windows;

namespace MiveTra.Base.UI.Themes.Resources
{
    /// <summary>
    /// Being static, the class has no instances and no constructor logic. It holds the cached keys
    /// and also serves as the owner type passed to most of the ComponentResourceKey constructors
    /// below. WPF takes the owner type's assembly as the assembly whose theme dictionaries are
    /// searched for a component key. Moving this class to another assembly would therefore move
    /// where those lookups go, even though every id string stayed the same.
    /// </summary>
    public static class InternalKeys
    {
        #region Fields

        /// <summary>
        /// Each private field caches exactly one key and starts as null, the default for a static
        /// reference field; the matching property below fills it on first read. Only the getters
        /// assign these fields, and no getter sets a field back to null, so a filled field keeps
        /// its key for the life of the application domain. Field names play no part in resource
        /// lookups; only the owner type and the id string passed to the constructor do.
        /// </summary>
        private static ResourceKey _OpacityFocusBrush;
        private static ResourceKey _DarkBorderBrush;
        private static ResourceKey _DisabledBorderBrush;
        private static ResourceKey _DarkDisabledBorderBrush;
        private static ResourceKey _DarkDisabledForegroundBrush;
        private static ResourceKey _DisabledBackgroundBrush;
        private static ResourceKey _GroupBoxBackgroundBrush;
        private static ResourceKey _LightForegroundBrush;
        private static ResourceKey _DarkLockedBackgroundBrush;
        private static ResourceKey _LightLockedBorderBrush;
        private static ResourceKey _PressedBorderBrush;
        private static ResourceKey _SelectablePartColorBrush;
        /// <summary>
        /// Declaration order of these fields has no effect. Each one is touched only by its own
        /// getter, and static reference fields start as null wherever they sit. The groups can be
        /// reordered or split without changing any key that the properties return.
        /// </summary>
        private static ResourceKey _TrafficLightRedBrush;
        private static ResourceKey _TrafficLightYellowBrush;
        private static ResourceKey _TrafficLightGreenBrush;
        private static ResourceKey _TrafficLightBlueBrush;
        private static ResourceKey _TrafficLightPressedBrush;
        private static ResourceKey _KeyboardGripSurfaceBrush;
        private static ResourceKey _DarkLockedForegroundBrush;
        private static ResourceKey _OfflineForegroundBrush;
        private static ResourceKey _DarkMouseOverBrush;
        private static ResourceKey _MouseOverInnerShadowColor;
        private static ResourceKey _DisabledArrowBrush;
        private static ResourceKey _ItemSelectedBrush;
        private static ResourceKey _ScrollBarBackgroundBrush;
        private static ResourceKey _ScrollBarArrowBorderBrush;
        private static ResourceKey _InfoBalloonBackgroundBrush;
        private static ResourceKey _FunctionKeyBarBackgroundBrush;
        private static ResourceKey _FunctionKeyMouseOverBrush;
        private static ResourceKey _MenuBackgroundBrush;
        private static ResourceKey _MenuImageBackgroundBrush;
        private static ResourceKey _MenuMouseOverBackgroundBrush;
        private static ResourceKey _MenuBorderBrush;
        private static ResourceKey _MenuItemDisabledForegroundBrush;
        private static ResourceKey _MenuItemCheckBoxBorderBrush;
        private static ResourceKey _MenuItemArrowBackgroundBrush;
        private static ResourceKey _MenuItemCheckBoxBorderBrushDisabled;
        private static ResourceKey _InfoBalloonAlarmBrush;
        private static ResourceKey _InfoBalloonWarningBrush;
        private static ResourceKey _InfoBalloonOkBrush;
        private static ResourceKey _TableRowBrush;
        private static ResourceKey _TableAltRowBrush;
        private static ResourceKey _TableHeaderBorderBrush;
        private static ResourceKey _TableCellBorderBrush;
        private static ResourceKey _TableGroupBackgroundBrush;
        private static ResourceKey _TableInvalidBrush;
        private static ResourceKey _TableGroupRowBorderBrush;
        private static ResourceKey _TableCellDisabledBorderBrush;
        private static ResourceKey _TableCellDisabledBackgroundBrush;
        private static ResourceKey _TableIndentBackgroundBrush;
        private static ResourceKey _GroupBoxHeaderBrush;
        /// <summary>
        /// These three transparency fields, like _MouseOverInnerShadowColor and _InnerShadowColor,
        /// are typed ResourceKey just as the brush fields are. A key carries nothing about the type
        /// of the value stored under it, so this class cannot tell a color entry from a brush
        /// entry; a consumer gets whatever object the dictionary holds under the matching key.
        /// </summary>
        private static ResourceKey _NormalTransparencyColor;
        private static ResourceKey _LightTransparencyColor;
        private static ResourceKey _FullTransparencyColor;
        /// <summary>
        /// The A to E suffixes make five distinct ids for the plain separator set and five more for
        /// the device-list set. Because id strings are compared exactly, SeparatorBrushA and
        /// SeparatorDeviceListBrushA never match each other even though they end in the same
        /// letter.
        /// </summary>
        private static ResourceKey _SeparatorBrushA;
        private static ResourceKey _SeparatorBrushB;
        private static ResourceKey _SeparatorBrushC;
        private static ResourceKey _SeparatorBrushD;
        private static ResourceKey _SeparatorBrushE;
        private static ResourceKey _SeparatorDeviceListBrushA;
        private static ResourceKey _SeparatorDeviceListBrushB;
        private static ResourceKey _SeparatorDeviceListBrushC;
        private static ResourceKey _SeparatorDeviceListBrushD;
        private static ResourceKey _SeparatorDeviceListBrushE;
        private static ResourceKey _SeparatorFunctionKeysBrush;
        private static ResourceKey _WaitControlForegroundBrush;
        private static ResourceKey _WizardStepProgressBrush;
        /// <summary>
        /// Fields from here to _SeparatorFunctionKeysHorizontalBrush back ids that contain the word
        /// Linear or name a separator direction. The word is simply part of each id string; nothing
        /// in this class checks that the resource stored under such a key is of any particular
        /// brush type.
        /// </summary>
        private static ResourceKey _SoftKeyExtendLinearBrush;
        private static ResourceKey _ScrollBarThumbLinearBrush;
        private static ResourceKey _TableHeaderLinearBrush;
        private static ResourceKey _TableMarkRowLinearBrush;
        private static ResourceKey _TableFrozenColumnSplitterLinearBrush;
        private static ResourceKey _RadioButtonLinearBrush;
        private static ResourceKey _TabItemLinearBrush;
        private static ResourceKey _ProgressValueLinearBrush;
        private static ResourceKey _ProgressFrontLinearBrush;
        private static ResourceKey _LongTouchIndicatorLinearBrush;
        private static ResourceKey _SeparatorFunctionKeysVerticalBrush;
        private static ResourceKey _SeparatorFunctionKeysHorizontalBrush;
        /// <summary>
        /// The state fields come in pairs such as _StateOkOpacityRadialBrush and
        /// _StateOkRadialBrush. Each member of a pair backs its own id, so a dictionary that
        /// defines only one of the two leaves lookups of the other unresolved.
        /// </summary>
        private static ResourceKey _StateOkOpacityRadialBrush;
        private static ResourceKey _StateWarningOpacityRadialBrush;
        private static ResourceKey _StateAlarmOpacityRadialBrush;
        private static ResourceKey _StateOkRadialBrush;
        private static ResourceKey _StateWarningRadialBrush;
        private static ResourceKey _StateAlarmRadialBrush;
        private static ResourceKey _StatePressedRadialBrush;
        private static ResourceKey _DownRadialBrush;
        private static ResourceKey _UpRadialBrush;
        private static ResourceKey _RadioButtonShadowRadialBrush;
        private static ResourceKey _RadioButtonChangedRadialBrush;
        /// <summary>
        /// Fields from here to _FunctionKeyBarInnerShadowLeft back ids that name shadows. Those
        /// ending in Fast are separate ids from their plain counterparts, so _StandardDropShadow
        /// and _StandardDropShadowFast never share a cached key or a resource entry.
        /// </summary>
        private static ResourceKey _StandardDropShadowFast;
        private static ResourceKey _GridDropShadowFast;
        private static ResourceKey _StandardSeparatorShadow;
        private static ResourceKey _StandardDropShadow;
        private static ResourceKey _StandardInnerShadow;
        private static ResourceKey _BigInnerShadow;
        private static ResourceKey _TrafficAlarmDropShadow;
        private static ResourceKey _TrafficWarningDropShadow;
        private static ResourceKey _TrafficOkDropShadow;
        private static ResourceKey _TrafficLightShadowSelectedPressed;
        private static ResourceKey _TrafficLightShadowPressed;
        private static ResourceKey _ProgressBarDropShadow;
        private static ResourceKey _KeyboardGripSurfaceDropShadow;
        private static ResourceKey _FunctionKeyBarInnerShadowBottom;
        private static ResourceKey _FunctionKeyBarInnerShadowLeft;
        /// <summary>
        /// SmallSmallBlurEffect is a distinct id from SmallBlurEffect. The doubled word is part of
        /// the string and must appear exactly so in any dictionary entry meant to match it.
        /// </summary>
        private static ResourceKey _SmallBlurEffect;
        private static ResourceKey _SmallSmallBlurEffect;
        private static ResourceKey _NormalBlurEffect;
        private static ResourceKey _LargeBlurEffect;
        /// <summary>
        /// The image fields that follow, apart from the ten near the end that use another owner
        /// type, are filled with keys owned by InternalKeys. Their ids are the field names without
        /// the leading underscore.
        /// </summary>
        private static ResourceKey _LockedImage;
        private static ResourceKey _MinimizeImage;
        private static ResourceKey _MaximizeImage;
        private static ResourceKey _RestoreSizeImage;
        private static ResourceKey _ResizeThumbImage;
        private static ResourceKey _TableSettingsImage;
        private static ResourceKey _TableFunctionsImage;
        private static ResourceKey _TableViewImage;
        /// <summary>
        /// The eight hook fields each back one id. To the key comparer the plain Hook id and
        /// suffixed forms such as HookDisabled are unrelated strings, so a dictionary that defines
        /// only Hook gives no fallback for a lookup of HookPressed or HookMenuItem.
        /// </summary>
        private static ResourceKey _Hook;
        private static ResourceKey _HookDisabled;
        private static ResourceKey _HookLocked;
        private static ResourceKey _HookPressed;
        private static ResourceKey _HookChanged;
        private static ResourceKey _HookInvalid;
        private static ResourceKey _HookMenuItemDisabled;
        private static ResourceKey _HookMenuItem;
        private static ResourceKey _KeySwitchImage;
        private static ResourceKey _MandatoryImage;
        private static ResourceKey _CalculatedImage;
        private static ResourceKey _WarningImage;
        private static ResourceKey _ErrorImage;
        private static ResourceKey _MaintenanceImage;
        private static ResourceKey _ManualInstructionImage;
        private static ResourceKey _ShiftImage;
        private static ResourceKey _CapsImage;
        private static ResourceKey _KeyDeleteImage;
        private static ResourceKey _PositionImage;
        /// <summary>
        /// These five fields sit among the image fields but back ids that name inner shadows.
        /// InnerShadowFast1, InnerShadowFast2 and InnerShadowFast3 differ only in their trailing
        /// digit, and each digit yields a separate key.
        /// </summary>
        private static ResourceKey _StandardInnerShadowFast;
        private static ResourceKey _SmallInnerShadowFast;
        private static ResourceKey _InnerShadowFast1;
        private static ResourceKey _InnerShadowFast2;
        private static ResourceKey _InnerShadowFast3;
        /// <summary>
        /// _InnerShadowColor and _MouseOverInnerShadowColor are separate ids, so defining one in a
        /// dictionary does not make the other resolvable.
        /// </summary>
        private static ResourceKey _InnerShadowColor;
        private static ResourceKey _EndImage;
        private static ResourceKey _CursorLeftImage;
        private static ResourceKey _CursorRightImage;
        private static ResourceKey _CursorUpImage;
        private static ResourceKey _CursorDownImage;
        private static ResourceKey _PageUpImage;
        private static ResourceKey _PageDownImage;
        private static ResourceKey _PlusMinusImage;
        private static ResourceKey _BackspaceImage;
        private static ResourceKey _ResetImage;
        private static ResourceKey _ClearImage;
        private static ResourceKey _FolderImage;
        private static ResourceKey _FolderUpImage;
        private static ResourceKey _FolderCreateImage;
        private static ResourceKey _RenameImage;
        private static ResourceKey _DeleteFileImage;
        private static ResourceKey _FileSettingsImage;
        private static ResourceKey _LightNoseImage;
        private static ResourceKey _DarkNoseImage;
        private static ResourceKey _PreviewImage;
        private static ResourceKey _ClosePreviewImage;
        private static ResourceKey _MoreParameterImage;
        private static ResourceKey _TabImage;
        private static ResourceKey _EnterImage;
        private static ResourceKey _ChangeKeyboardImage;
        private static ResourceKey _MessageErrorImage;
        private static ResourceKey _MessageExclamationImage;
        private static ResourceKey _MessageInformationImage;
        private static ResourceKey _MessageQuestionImage;
        private static ResourceKey _EnterHierarchyImage;
        private static ResourceKey _FilterImage;
        private static ResourceKey _GroupImage;
        private static ResourceKey _ViewImage;
        private static ResourceKey _SearchImage;
        /// <summary>
        /// The ten fields from _ArrowUpImage to _VolumeImage are filled by getters that pass
        /// typeof(Keys), not typeof(InternalKeys), as the owner type. Their keys therefore match
        /// only entries keyed with Keys and the same id, and they resolve through the assembly that
        /// holds Keys, even though the fields live in this class.
        /// </summary>
        private static ResourceKey _ArrowUpImage;
        private static ResourceKey _ArrowUpInvalidImage;
        private static ResourceKey _ArrowDownImage;
        private static ResourceKey _ArrowDownInvalidImage;
        private static ResourceKey _ArrowLeftImage;
        private static ResourceKey _ArrowLeftInvalidImage;
        private static ResourceKey _ArrowRightImage;
        private static ResourceKey _ArrowRightInvalidImage;
        private static ResourceKey _ComputerImage;
        private static ResourceKey _VolumeImage;
        /// <summary>
        /// The ten table state fields back ids of the form Table…StateImage. Each state word such
        /// as Abort, Actual or Changed yields its own key, and all of them use InternalKeys as
        /// owner.
        /// </summary>
        private static ResourceKey _TableAbortStateImage;
        private static ResourceKey _TableActualStateImage;
        private static ResourceKey _TableFinishedStateImage;
        private static ResourceKey _TableErrorStateImage;
        private static ResourceKey _TablePreviewStateImage;
        private static ResourceKey _TableLockStateImage;
        private static ResourceKey _TableValidStateImage;
        private static ResourceKey _TableDeletedStateImage;
        private static ResourceKey _TableNewStateImage;
        private static ResourceKey _TableChangedStateImage;
        private static ResourceKey _ZoomAllImage;
        /// <summary>
        /// From here on, the fields back ids that name styles, storyboards, a text alignment and a
        /// control template rather than brushes or images. The caching mechanism is the same,
        /// because a key does not care what kind of object it indexes.
        /// </summary>
        private static ResourceKey _MenuItemStyle;
        private static ResourceKey _ContextMenuStyle;
        private static ResourceKey _ScrollBarStyle;

        private static ResourceKey _StoryboardPlopUp;
        private static ResourceKey _StoryboardScaleUp;
        private static ResourceKey _StoryboardScaleDown;
        private static ResourceKey _StoryboardKeyBigFadeout;
        private static ResourceKey _StoryboardKeySwitchRequired;
        private static ResourceKey _StoryboardKeySmallFadeIn;
        private static ResourceKey _StoryboardKeySmallFadeout;
        private static ResourceKey _StoryboardLockFadeIn;
        private static ResourceKey _StoryboardLockFadeout;

        /// <summary>
        /// The column header and cell style fields are followed by families of column styles. Each
        /// family has Normal, Double and Small ids, and each of those has an Editing variant,
        /// giving six keys per column kind.
        /// </summary>
        private static ResourceKey _DataGridColumnHeaderStyle;
        private static ResourceKey _DataGridCellStyle;

        /// <summary>
        /// _NumberColumnSmallStyle backs the id NumberColumnSmallStyle, which lacks the DataGrid
        /// prefix. It is therefore a different key from _DataGridNumberColumnSmallStyle two lines
        /// below, and the two can hold different resources or one can be missing.
        /// </summary>
        private static ResourceKey _NumberColumnSmallStyle;
        private static ResourceKey _DataGridNumberColumnNormalStyle;
        private static ResourceKey _DataGridNumberColumnNormalEditingStyle;
        private static ResourceKey _DataGridNumberColumnDoubleStyle;
        private static ResourceKey _DataGridNumberColumnDoubleEditingStyle;
        private static ResourceKey _DataGridNumberColumnSmallStyle;
        private static ResourceKey _DataGridNumberColumnSmallEditingStyle;

        private static ResourceKey _DataGridTextColumnNormalStyle;
        private static ResourceKey _DataGridTextColumnDoubleStyle;
        private static ResourceKey _DataGridTextColumnSmallStyle;
        private static ResourceKey _DataGridTextColumnNormalEditingStyle;
        private static ResourceKey _DataGridTextColumnDoubleEditingStyle;
        private static ResourceKey _DataGridTextColumnSmallEditingStyle;

        private static ResourceKey _DataGridCheckBoxColumnNormalStyle;
        private static ResourceKey _DataGridCheckBoxColumnDoubleStyle;
        private static ResourceKey _DataGridCheckBoxColumnSmallStyle;
        private static ResourceKey _DataGridCheckBoxColumnNormalEditingStyle;
        private static ResourceKey _DataGridCheckBoxColumnDoubleEditingStyle;
        private static ResourceKey _DataGridCheckBoxColumnSmallEditingStyle;

        /// <summary>
        /// In the combo box family the NormalEditing field is declared first. This order has no
        /// effect on anything, since every field is reached only through its own getter.
        /// </summary>
        private static ResourceKey _DataGridComboBoxColumnNormalEditingStyle;
        private static ResourceKey _DataGridComboBoxColumnNormalStyle;
        private static ResourceKey _DataGridComboBoxColumnSmallStyle;
        private static ResourceKey _DataGridComboBoxColumnDoubleStyle;
        private static ResourceKey _DataGridComboBoxColumnSmallEditingStyle;
        private static ResourceKey _DataGridComboBoxColumnDoubleEditingStyle;

        /// <summary>
        /// _StandardTextAlignment and _ActionButtonNonTouchTemplate are single keys outside any
        /// family. They follow the same null-check-then-create caching as all the others.
        /// </summary>
        private static ResourceKey _StandardTextAlignment;
        private static ResourceKey _ActionButtonNonTouchTemplate;

        #endregion

        #region Resource Keys

        /// <summary>
        /// The property is named OpacityPressedBrush and its id string is "OpacityPressedBrush",
        /// but its backing field is _OpacityFocusBrush. Lookups depend only on the owner type and
        /// the id, so the field's name has no effect on which resource is found, and no key in this
        /// class uses the id "OpacityFocusBrush".
        /// </summary>
        public static ResourceKey OpacityPressedBrush => _OpacityFocusBrush ?? (_OpacityFocusBrush = new ComponentResourceKey(typeof(InternalKeys), "OpacityPressedBrush"));
        /// <summary>
        /// Trace of a getter, using this one: the first read finds _DarkBorderBrush null, so the
        /// right side of ?? builds a key with owner InternalKeys and id "DarkBorderBrush", assigns
        /// it, and the assignment expression yields that same object as the result. A second read
        /// finds the field non-null and returns the stored object without building anything, so
        /// both reads give the identical instance.
        /// </summary>
        public static ResourceKey DarkBorderBrush => _DarkBorderBrush ?? (_DarkBorderBrush = new ComponentResourceKey(typeof(InternalKeys), "DarkBorderBrush"));
        /// <summary>
        /// If two threads make a first read at the same moment, each may build its own key and the
        /// last assignment stays in the field. Both instances compare equal because equality
        /// depends only on owner type and id, so a lookup finds the same resource whichever
        /// instance a caller holds.
        /// </summary>
        public static ResourceKey DisabledBorderBrush => _DisabledBorderBrush ?? (_DisabledBorderBrush = new ComponentResourceKey(typeof(InternalKeys), "DisabledBorderBrush"));
        /// <summary>
        /// ComponentResourceKey equality and hash code are built from the owner type and the id,
        /// and a string id is compared with ordinary string equality, which is ordinal and
        /// case-sensitive. A dictionary entry keyed with id "darkDisabledBorderBrush" would not
        /// match this key.
        /// </summary>
        public static ResourceKey DarkDisabledBorderBrush => _DarkDisabledBorderBrush ?? (_DarkDisabledBorderBrush = new ComponentResourceKey(typeof(InternalKeys), "DarkDisabledBorderBrush"));
        /// <summary>
        /// Renaming a property is invisible to resource lookups as long as its id string stays the
        /// same, but C# callers and any XAML that names the property through x:Static must be
        /// updated. Changing the id string instead keeps the callers compiling while every
        /// dictionary entry still keyed with the old id stops matching.
        /// </summary>
        public static ResourceKey DarkDisabledForegroundBrush => _DarkDisabledForegroundBrush ?? (_DarkDisabledForegroundBrush = new ComponentResourceKey(typeof(InternalKeys), "DarkDisabledForegroundBrush"));
        public static ResourceKey DisabledBackgroundBrush => _DisabledBackgroundBrush ?? (_DisabledBackgroundBrush = new ComponentResourceKey(typeof(InternalKeys), "DisabledBackgroundBrush"));
        public static ResourceKey GroupBoxBackgroundBrush => _GroupBoxBackgroundBrush ?? (_GroupBoxBackgroundBrush = new ComponentResourceKey(typeof(InternalKeys), "GroupBoxBackgroundBrush"));
        public static ResourceKey LightForegroundBrush => _LightForegroundBrush ?? (_LightForegroundBrush = new ComponentResourceKey(typeof(InternalKeys), "LightForegroundBrush"));
        public static ResourceKey DarkLockedBackgroundBrush => _DarkLockedBackgroundBrush ?? (_DarkLockedBackgroundBrush = new ComponentResourceKey(typeof(InternalKeys), "DarkLockedBackgroundBrush"));
        public static ResourceKey LightLockedBorderBrush => _LightLockedBorderBrush ?? (_LightLockedBorderBrush = new ComponentResourceKey(typeof(InternalKeys), "LightLockedBorderBrush"));
        public static ResourceKey PressedBorderBrush => _PressedBorderBrush ?? (_PressedBorderBrush = new ComponentResourceKey(typeof(InternalKeys), "PressedBorderBrush"));
        public static ResourceKey SelectablePartColorBrush => _SelectablePartColorBrush ?? (_SelectablePartColorBrush = new ComponentResourceKey(typeof(InternalKeys), "SelectablePartColorBrush"));
        /// <summary>
        /// The traffic-light ids differ only in their colour word, and each getter builds its key
        /// independently. Reading TrafficLightRedBrush never fills _TrafficLightYellowBrush or any
        /// other field.
        /// </summary>
        public static ResourceKey TrafficLightRedBrush => _TrafficLightRedBrush ?? (_TrafficLightRedBrush = new ComponentResourceKey(typeof(InternalKeys), "TrafficLightRedBrush"));
        public static ResourceKey TrafficLightYellowBrush => _TrafficLightYellowBrush ?? (_TrafficLightYellowBrush = new ComponentResourceKey(typeof(InternalKeys), "TrafficLightYellowBrush"));
        public static ResourceKey TrafficLightGreenBrush => _TrafficLightGreenBrush ?? (_TrafficLightGreenBrush = new ComponentResourceKey(typeof(InternalKeys), "TrafficLightGreenBrush"));
        public static ResourceKey TrafficLightBlueBrush => _TrafficLightBlueBrush ?? (_TrafficLightBlueBrush = new ComponentResourceKey(typeof(InternalKeys), "TrafficLightBlueBrush"));
        public static ResourceKey TrafficLightPressedBrush => _TrafficLightPressedBrush ?? (_TrafficLightPressedBrush = new ComponentResourceKey(typeof(InternalKeys), "TrafficLightPressedBrush"));
        public static ResourceKey KeyboardGripSurfaceBrush => _KeyboardGripSurfaceBrush ?? (_KeyboardGripSurfaceBrush = new ComponentResourceKey(typeof(InternalKeys), "KeyboardGripSurfaceBrush"));
        public static ResourceKey DarkLockedForegroundBrush => _DarkLockedForegroundBrush ?? (_DarkLockedForegroundBrush = new ComponentResourceKey(typeof(InternalKeys), "DarkLockedForegroundBrush"));
        public static ResourceKey OfflineForegroundBrush => _OfflineForegroundBrush ?? (_OfflineForegroundBrush = new ComponentResourceKey(typeof(InternalKeys), "OfflineForegroundBrush"));
        public static ResourceKey DarkMouseOverBrush => _DarkMouseOverBrush ?? (_DarkMouseOverBrush = new ComponentResourceKey(typeof(InternalKeys), "DarkMouseOverBrush"));
        /// <summary>
        /// This key is returned as a ResourceKey like the brush keys. Whether the stored value is a
        /// color, a brush or anything else is decided by the dictionary entry alone, and a caller
        /// that casts the lookup result to a specific type fails at run time if the entry holds
        /// something else.
        /// </summary>
        public static ResourceKey MouseOverInnerShadowColor => _MouseOverInnerShadowColor ?? (_MouseOverInnerShadowColor = new ComponentResourceKey(typeof(InternalKeys), "MouseOverInnerShadowColor"));
        public static ResourceKey DisabledArrowBrush => _DisabledArrowBrush ?? (_DisabledArrowBrush = new ComponentResourceKey(typeof(InternalKeys), "DisabledArrowBrush"));
        public static ResourceKey ItemSelectedBrush => _ItemSelectedBrush ?? (_ItemSelectedBrush = new ComponentResourceKey(typeof(InternalKeys), "ItemSelectedBrush"));
        public static ResourceKey ScrollBarBackgroundBrush => _ScrollBarBackgroundBrush ?? (_ScrollBarBackgroundBrush = new ComponentResourceKey(typeof(InternalKeys), "ScrollBarBackgroundBrush"));
        public static ResourceKey ScrollBarArrowBorderBrush => _ScrollBarArrowBorderBrush ?? (_ScrollBarArrowBorderBrush = new ComponentResourceKey(typeof(InternalKeys), "ScrollBarArrowBorderBrush"));
        public static ResourceKey InfoBalloonBackgroundBrush => _InfoBalloonBackgroundBrush ?? (_InfoBalloonBackgroundBrush = new ComponentResourceKey(typeof(InternalKeys), "InfoBalloonBackgroundBrush"));
        public static ResourceKey FunctionKeyBarBackgroundBrush => _FunctionKeyBarBackgroundBrush ?? (_FunctionKeyBarBackgroundBrush = new ComponentResourceKey(typeof(InternalKeys), "FunctionKeyBarBackgroundBrush"));
        public static ResourceKey FunctionKeyMouseOverBrush => _FunctionKeyMouseOverBrush ?? (_FunctionKeyMouseOverBrush = new ComponentResourceKey(typeof(InternalKeys), "FunctionKeyMouseOverBrush"));
        public static ResourceKey MenuBackgroundBrush => _MenuBackgroundBrush ?? (_MenuBackgroundBrush = new ComponentResourceKey(typeof(InternalKeys), "MenuBackgroundBrush"));
        public static ResourceKey MenuImageBackgroundBrush => _MenuImageBackgroundBrush ?? (_MenuImageBackgroundBrush = new ComponentResourceKey(typeof(InternalKeys), "MenuImageBackgroundBrush"));
        public static ResourceKey MenuMouseOverBackgroundBrush => _MenuMouseOverBackgroundBrush ?? (_MenuMouseOverBackgroundBrush = new ComponentResourceKey(typeof(InternalKeys), "MenuMouseOverBackgroundBrush"));
        public static ResourceKey MenuBorderBrush => _MenuBorderBrush ?? (_MenuBorderBrush = new ComponentResourceKey(typeof(InternalKeys), "MenuBorderBrush"));
        public static ResourceKey MenuItemDisabledForegroundBrush => _MenuItemDisabledForegroundBrush ?? (_MenuItemDisabledForegroundBrush = new ComponentResourceKey(typeof(InternalKeys), "MenuItemDisabledForegroundBrush"));
        public static ResourceKey MenuItemCheckBoxBorderBrush => _MenuItemCheckBoxBorderBrush ?? (_MenuItemCheckBoxBorderBrush = new ComponentResourceKey(typeof(InternalKeys), "MenuItemCheckBoxBorderBrush"));
        public static ResourceKey MenuItemArrowBackgroundBrush => _MenuItemArrowBackgroundBrush ?? (_MenuItemArrowBackgroundBrush = new ComponentResourceKey(typeof(InternalKeys), "MenuItemArrowBackgroundBrush"));
        /// <summary>
        /// The Disabled suffix here comes after BrushDisabled, unlike the other ids where Disabled
        /// precedes Brush. Id strings are matched literally, so the entry defining this resource
        /// must use "MenuItemCheckBoxBorderBrushDisabled" exactly.
        /// </summary>
        public static ResourceKey MenuItemCheckBoxBorderBrushDisabled => _MenuItemCheckBoxBorderBrushDisabled ?? (_MenuItemCheckBoxBorderBrushDisabled = new ComponentResourceKey(typeof(InternalKeys), "MenuItemCheckBoxBorderBrushDisabled"));
        public static ResourceKey InfoBalloonAlarmBrush => _InfoBalloonAlarmBrush ?? (_InfoBalloonAlarmBrush = new ComponentResourceKey(typeof(InternalKeys), "InfoBalloonAlarmBrush"));
        public static ResourceKey InfoBalloonWarningBrush => _InfoBalloonWarningBrush ?? (_InfoBalloonWarningBrush = new ComponentResourceKey(typeof(InternalKeys), "InfoBalloonWarningBrush"));
        public static ResourceKey InfoBalloonOkBrush => _InfoBalloonOkBrush ?? (_InfoBalloonOkBrush = new ComponentResourceKey(typeof(InternalKeys), "InfoBalloonOkBrush"));
        /// <summary>
        /// TableRowBrush and TableAltRowBrush are two separate keys. The shown code holds no rule
        /// that chooses between them; any alternation happens wherever the keys are consumed.
        /// </summary>
        public static ResourceKey TableRowBrush => _TableRowBrush ?? (_TableRowBrush = new ComponentResourceKey(typeof(InternalKeys), "TableRowBrush"));
        public static ResourceKey TableAltRowBrush => _TableAltRowBrush ?? (_TableAltRowBrush = new ComponentResourceKey(typeof(InternalKeys), "TableAltRowBrush"));
        public static ResourceKey TableHeaderBorderBrush => _TableHeaderBorderBrush ?? (_TableHeaderBorderBrush = new ComponentResourceKey(typeof(InternalKeys), "TableHeaderBorderBrush"));
        public static ResourceKey TableCellBorderBrush => _TableCellBorderBrush ?? (_TableCellBorderBrush = new ComponentResourceKey(typeof(InternalKeys), "TableCellBorderBrush"));
        public static ResourceKey TableGroupBackgroundBrush => _TableGroupBackgroundBrush ?? (_TableGroupBackgroundBrush = new ComponentResourceKey(typeof(InternalKeys), "TableGroupBackgroundBrush"));
        public static ResourceKey TableInvalidBrush => _TableInvalidBrush ?? (_TableInvalidBrush = new ComponentResourceKey(typeof(InternalKeys), "TableInvalidBrush"));
        public static ResourceKey TableGroupRowBorderBrush => _TableGroupRowBorderBrush ?? (_TableGroupRowBorderBrush = new ComponentResourceKey(typeof(InternalKeys), "TableGroupRowBorderBrush"));
        public static ResourceKey TableCellDisabledBorderBrush => _TableCellDisabledBorderBrush ?? (_TableCellDisabledBorderBrush = new ComponentResourceKey(typeof(InternalKeys), "TableCellDisabledBorderBrush"));
        public static ResourceKey TableCellDisabledBackgroundBrush => _TableCellDisabledBackgroundBrush ?? (_TableCellDisabledBackgroundBrush = new ComponentResourceKey(typeof(InternalKeys), "TableCellDisabledBackgroundBrush"));
        public static ResourceKey TableIndentBackgroundBrush => _TableIndentBackgroundBrush ?? (_TableIndentBackgroundBrush = new ComponentResourceKey(typeof(InternalKeys), "TableIndentBackgroundBrush"));
        public static ResourceKey GroupBoxHeaderBrush => _GroupBoxHeaderBrush ?? (_GroupBoxHeaderBrush = new ComponentResourceKey(typeof(InternalKeys), "GroupBoxHeaderBrush"));
        /// <summary>
        /// The three transparency keys use the word Color in their ids while most neighbours use
        /// Brush. The suffix is only part of the string and places no restriction on the resource
        /// type.
        /// </summary>
        public static ResourceKey NormalTransparencyColor => _NormalTransparencyColor ?? (_NormalTransparencyColor = new ComponentResourceKey(typeof(InternalKeys), "NormalTransparencyColor"));
        public static ResourceKey LightTransparencyColor => _LightTransparencyColor ?? (_LightTransparencyColor = new ComponentResourceKey(typeof(InternalKeys), "LightTransparencyColor"));
        public static ResourceKey FullTransparencyColor => _FullTransparencyColor ?? (_FullTransparencyColor = new ComponentResourceKey(typeof(InternalKeys), "FullTransparencyColor"));
        /// <summary>
        /// SeparatorBrushA through SeparatorBrushE are five separate getters with five separate
        /// fields. Reading SeparatorBrushC fills only _SeparatorBrushC, so the others stay null
        /// until they are read themselves.
        /// </summary>
        public static ResourceKey SeparatorBrushA => _SeparatorBrushA ?? (_SeparatorBrushA = new ComponentResourceKey(typeof(InternalKeys), "SeparatorBrushA"));
        public static ResourceKey SeparatorBrushB => _SeparatorBrushB ?? (_SeparatorBrushB = new ComponentResourceKey(typeof(InternalKeys), "SeparatorBrushB"));
        public static ResourceKey SeparatorBrushC => _SeparatorBrushC ?? (_SeparatorBrushC = new ComponentResourceKey(typeof(InternalKeys), "SeparatorBrushC"));
        public static ResourceKey SeparatorBrushD => _SeparatorBrushD ?? (_SeparatorBrushD = new ComponentResourceKey(typeof(InternalKeys), "SeparatorBrushD"));
        public static ResourceKey SeparatorBrushE => _SeparatorBrushE ?? (_SeparatorBrushE = new ComponentResourceKey(typeof(InternalKeys), "SeparatorBrushE"));
        /// <summary>
        /// The device-list separator keys repeat the A to E pattern with their own ids. A
        /// dictionary entry for SeparatorBrushA does not satisfy a lookup of
        /// SeparatorDeviceListBrushA, because the strings differ.
        /// </summary>
        public static ResourceKey SeparatorDeviceListBrushA => _SeparatorDeviceListBrushA ?? (_SeparatorDeviceListBrushA = new ComponentResourceKey(typeof(InternalKeys), "SeparatorDeviceListBrushA"));
        public static ResourceKey SeparatorDeviceListBrushB => _SeparatorDeviceListBrushB ?? (_SeparatorDeviceListBrushB = new ComponentResourceKey(typeof(InternalKeys), "SeparatorDeviceListBrushB"));
        public static ResourceKey SeparatorDeviceListBrushC => _SeparatorDeviceListBrushC ?? (_SeparatorDeviceListBrushC = new ComponentResourceKey(typeof(InternalKeys), "SeparatorDeviceListBrushC"));
        public static ResourceKey SeparatorDeviceListBrushD => _SeparatorDeviceListBrushD ?? (_SeparatorDeviceListBrushD = new ComponentResourceKey(typeof(InternalKeys), "SeparatorDeviceListBrushD"));
        public static ResourceKey SeparatorDeviceListBrushE => _SeparatorDeviceListBrushE ?? (_SeparatorDeviceListBrushE = new ComponentResourceKey(typeof(InternalKeys), "SeparatorDeviceListBrushE"));
        public static ResourceKey SeparatorFunctionKeysBrush => _SeparatorFunctionKeysBrush ?? (_SeparatorFunctionKeysBrush = new ComponentResourceKey(typeof(InternalKeys), "SeparatorFunctionKeysBrush"));
        public static ResourceKey WaitControlForegroundBrush => _WaitControlForegroundBrush ?? (_WaitControlForegroundBrush = new ComponentResourceKey(typeof(InternalKeys), "WaitControlForegroundBrush"));
        public static ResourceKey WizardStepProgressBrush => _WizardStepProgressBrush ?? (_WizardStepProgressBrush = new ComponentResourceKey(typeof(InternalKeys), "WizardStepProgressBrush"));
        /// <summary>
        /// Keys with Linear in the id are built exactly like every other key. The word carries no
        /// meaning to ComponentResourceKey, so renaming a resource from linear to another kind only
        /// requires the dictionary entry and this id to stay equal.
        /// </summary>
        public static ResourceKey SoftKeyExtendLinearBrush => _SoftKeyExtendLinearBrush ?? (_SoftKeyExtendLinearBrush = new ComponentResourceKey(typeof(InternalKeys), "SoftKeyExtendLinearBrush"));
        public static ResourceKey ScrollBarThumbLinearBrush => _ScrollBarThumbLinearBrush ?? (_ScrollBarThumbLinearBrush = new ComponentResourceKey(typeof(InternalKeys), "ScrollBarThumbLinearBrush"));
        public static ResourceKey TableHeaderLinearBrush => _TableHeaderLinearBrush ?? (_TableHeaderLinearBrush = new ComponentResourceKey(typeof(InternalKeys), "TableHeaderLinearBrush"));
        public static ResourceKey TableMarkRowLinearBrush => _TableMarkRowLinearBrush ?? (_TableMarkRowLinearBrush = new ComponentResourceKey(typeof(InternalKeys), "TableMarkRowLinearBrush"));
        public static ResourceKey TableFrozenColumnSplitterLinearBrush => _TableFrozenColumnSplitterLinearBrush ?? (_TableFrozenColumnSplitterLinearBrush = new ComponentResourceKey(typeof(InternalKeys), "TableFrozenColumnSplitterLinearBrush"));
        public static ResourceKey RadioButtonLinearBrush => _RadioButtonLinearBrush ?? (_RadioButtonLinearBrush = new ComponentResourceKey(typeof(InternalKeys), "RadioButtonLinearBrush"));
        public static ResourceKey TabItemLinearBrush => _TabItemLinearBrush ?? (_TabItemLinearBrush = new ComponentResourceKey(typeof(InternalKeys), "TabItemLinearBrush"));
        public static ResourceKey ProgressValueLinearBrush => _ProgressValueLinearBrush ?? (_ProgressValueLinearBrush = new ComponentResourceKey(typeof(InternalKeys), "ProgressValueLinearBrush"));
        public static ResourceKey ProgressFrontLinearBrush => _ProgressFrontLinearBrush ?? (_ProgressFrontLinearBrush = new ComponentResourceKey(typeof(InternalKeys), "ProgressFrontLinearBrush"));
        public static ResourceKey LongTouchIndicatorLinearBrush => _LongTouchIndicatorLinearBrush ?? (_LongTouchIndicatorLinearBrush = new ComponentResourceKey(typeof(InternalKeys), "LongTouchIndicatorLinearBrush"));
        /// <summary>
        /// SeparatorFunctionKeysVerticalBrush and SeparatorFunctionKeysHorizontalBrush are distinct
        /// from SeparatorFunctionKeysBrush declared above. Three separate entries are needed if all
        /// three keys are to resolve.
        /// </summary>
        public static ResourceKey SeparatorFunctionKeysVerticalBrush => _SeparatorFunctionKeysVerticalBrush ?? (_SeparatorFunctionKeysVerticalBrush = new ComponentResourceKey(typeof(InternalKeys), "SeparatorFunctionKeysVerticalBrush"));
        public static ResourceKey SeparatorFunctionKeysHorizontalBrush => _SeparatorFunctionKeysHorizontalBrush ?? (_SeparatorFunctionKeysHorizontalBrush = new ComponentResourceKey(typeof(InternalKeys), "SeparatorFunctionKeysHorizontalBrush"));
        /// <summary>
        /// Each Opacity radial key is independent of the plain radial key with the same state word.
        /// StateOkOpacityRadialBrush and StateOkRadialBrush are two entries, and the cache of one
        /// never fills the other.
        /// </summary>
        public static ResourceKey StateOkOpacityRadialBrush => _StateOkOpacityRadialBrush ?? (_StateOkOpacityRadialBrush = new ComponentResourceKey(typeof(InternalKeys), "StateOkOpacityRadialBrush"));
        public static ResourceKey StateWarningOpacityRadialBrush => _StateWarningOpacityRadialBrush ?? (_StateWarningOpacityRadialBrush = new ComponentResourceKey(typeof(InternalKeys), "StateWarningOpacityRadialBrush"));
        public static ResourceKey StateAlarmOpacityRadialBrush => _StateAlarmOpacityRadialBrush ?? (_StateAlarmOpacityRadialBrush = new ComponentResourceKey(typeof(InternalKeys), "StateAlarmOpacityRadialBrush"));
        public static ResourceKey StateOkRadialBrush => _StateOkRadialBrush ?? (_StateOkRadialBrush = new ComponentResourceKey(typeof(InternalKeys), "StateOkRadialBrush"));
        public static ResourceKey StateWarningRadialBrush => _StateWarningRadialBrush ?? (_StateWarningRadialBrush = new ComponentResourceKey(typeof(InternalKeys), "StateWarningRadialBrush"));
        public static ResourceKey StateAlarmRadialBrush => _StateAlarmRadialBrush ?? (_StateAlarmRadialBrush = new ComponentResourceKey(typeof(InternalKeys), "StateAlarmRadialBrush"));
        public static ResourceKey StatePressedRadialBrush => _StatePressedRadialBrush ?? (_StatePressedRadialBrush = new ComponentResourceKey(typeof(InternalKeys), "StatePressedRadialBrush"));
        /// <summary>
        /// DownRadialBrush and UpRadialBrush have no State prefix but follow the same caching.
        /// Their owner is InternalKeys, like every getter outside the arrow and computer images.
        /// </summary>
        public static ResourceKey DownRadialBrush => _DownRadialBrush ?? (_DownRadialBrush = new ComponentResourceKey(typeof(InternalKeys), "DownRadialBrush"));
        public static ResourceKey UpRadialBrush => _UpRadialBrush ?? (_UpRadialBrush = new ComponentResourceKey(typeof(InternalKeys), "UpRadialBrush"));
        public static ResourceKey RadioButtonShadowRadialBrush => _RadioButtonShadowRadialBrush ?? (_RadioButtonShadowRadialBrush = new ComponentResourceKey(typeof(InternalKeys), "RadioButtonShadowRadialBrush"));
        public static ResourceKey RadioButtonChangedRadialBrush => _RadioButtonChangedRadialBrush ?? (_RadioButtonChangedRadialBrush = new ComponentResourceKey(typeof(InternalKeys), "RadioButtonChangedRadialBrush"));
        /// <summary>
        /// The Fast variants are separate ids, so a lookup of StandardDropShadowFast never falls
        /// back to StandardDropShadow. If only the plain entry exists, the Fast key resolves to
        /// nothing.
        /// </summary>
        public static ResourceKey StandardDropShadowFast => _StandardDropShadowFast ?? (_StandardDropShadowFast = new ComponentResourceKey(typeof(InternalKeys), "StandardDropShadowFast"));
        public static ResourceKey GridDropShadowFast => _GridDropShadowFast ?? (_GridDropShadowFast = new ComponentResourceKey(typeof(InternalKeys), "GridDropShadowFast"));
        public static ResourceKey StandardSeparatorShadow => _StandardSeparatorShadow ?? (_StandardSeparatorShadow = new ComponentResourceKey(typeof(InternalKeys), "StandardSeparatorShadow"));
        public static ResourceKey StandardDropShadow => _StandardDropShadow ?? (_StandardDropShadow = new ComponentResourceKey(typeof(InternalKeys), "StandardDropShadow"));
        public static ResourceKey StandardInnerShadow => _StandardInnerShadow ?? (_StandardInnerShadow = new ComponentResourceKey(typeof(InternalKeys), "StandardInnerShadow"));
        public static ResourceKey BigInnerShadow => _BigInnerShadow ?? (_BigInnerShadow = new ComponentResourceKey(typeof(InternalKeys), "BigInnerShadow"));
        /// <summary>
        /// The three traffic drop shadows pair up by name with the state radial brushes, but
        /// nothing in this class links them. Each is looked up on its own and may be present or
        /// missing independently.
        /// </summary>
        public static ResourceKey TrafficAlarmDropShadow => _TrafficAlarmDropShadow ?? (_TrafficAlarmDropShadow = new ComponentResourceKey(typeof(InternalKeys), "TrafficAlarmDropShadow"));
        public static ResourceKey TrafficWarningDropShadow => _TrafficWarningDropShadow ?? (_TrafficWarningDropShadow = new ComponentResourceKey(typeof(InternalKeys), "TrafficWarningDropShadow"));
        public static ResourceKey TrafficOkDropShadow => _TrafficOkDropShadow ?? (_TrafficOkDropShadow = new ComponentResourceKey(typeof(InternalKeys), "TrafficOkDropShadow"));
        public static ResourceKey TrafficLightShadowSelectedPressed => _TrafficLightShadowSelectedPressed ?? (_TrafficLightShadowSelectedPressed = new ComponentResourceKey(typeof(InternalKeys), "TrafficLightShadowSelectedPressed"));
        public static ResourceKey TrafficLightShadowPressed => _TrafficLightShadowPressed ?? (_TrafficLightShadowPressed = new ComponentResourceKey(typeof(InternalKeys), "TrafficLightShadowPressed"));
        public static ResourceKey ProgressBarDropShadow => _ProgressBarDropShadow ?? (_ProgressBarDropShadow = new ComponentResourceKey(typeof(InternalKeys), "ProgressBarDropShadow"));
        public static ResourceKey KeyboardGripSurfaceDropShadow => _KeyboardGripSurfaceDropShadow ?? (_KeyboardGripSurfaceDropShadow = new ComponentResourceKey(typeof(InternalKeys), "KeyboardGripSurfaceDropShadow"));
        public static ResourceKey FunctionKeyBarInnerShadowBottom => _FunctionKeyBarInnerShadowBottom ?? (_FunctionKeyBarInnerShadowBottom = new ComponentResourceKey(typeof(InternalKeys), "FunctionKeyBarInnerShadowBottom"));
        public static ResourceKey FunctionKeyBarInnerShadowLeft => _FunctionKeyBarInnerShadowLeft ?? (_FunctionKeyBarInnerShadowLeft = new ComponentResourceKey(typeof(InternalKeys), "FunctionKeyBarInnerShadowLeft"));
        /// <summary>
        /// Blur keys are cached like the rest. Two reads of NormalBlurEffect return the same key
        /// object, while the resource stored under it is whatever the dictionary holds, and this
        /// class does not create or share that resource.
        /// </summary>
        public static ResourceKey SmallBlurEffect => _SmallBlurEffect ?? (_SmallBlurEffect = new ComponentResourceKey(typeof(InternalKeys), "SmallBlurEffect"));
        public static ResourceKey SmallSmallBlurEffect => _SmallSmallBlurEffect ?? (_SmallSmallBlurEffect = new ComponentResourceKey(typeof(InternalKeys), "SmallSmallBlurEffect"));
        public static ResourceKey NormalBlurEffect => _NormalBlurEffect ?? (_NormalBlurEffect = new ComponentResourceKey(typeof(InternalKeys), "NormalBlurEffect"));
        public static ResourceKey LargeBlurEffect => _LargeBlurEffect ?? (_LargeBlurEffect = new ComponentResourceKey(typeof(InternalKeys), "LargeBlurEffect"));
        /// <summary>
        /// Image keys from here to SearchImage use InternalKeys as owner, so they resolve through
        /// the theme dictionaries of the assembly containing this class. That holds as long as the
        /// entries are keyed with the same type and id.
        /// </summary>
        public static ResourceKey LockedImage => _LockedImage ?? (_LockedImage = new ComponentResourceKey(typeof(InternalKeys), "LockedImage"));
        public static ResourceKey MinimizeImage => _MinimizeImage ?? (_MinimizeImage = new ComponentResourceKey(typeof(InternalKeys), "MinimizeImage"));
        public static ResourceKey MaximizeImage => _MaximizeImage ?? (_MaximizeImage = new ComponentResourceKey(typeof(InternalKeys), "MaximizeImage"));
        public static ResourceKey RestoreSizeImage => _RestoreSizeImage ?? (_RestoreSizeImage = new ComponentResourceKey(typeof(InternalKeys), "RestoreSizeImage"));
        public static ResourceKey ResizeThumbImage => _ResizeThumbImage ?? (_ResizeThumbImage = new ComponentResourceKey(typeof(InternalKeys), "ResizeThumbImage"));
        public static ResourceKey TableSettingsImage => _TableSettingsImage ?? (_TableSettingsImage = new ComponentResourceKey(typeof(InternalKeys), "TableSettingsImage"));
        public static ResourceKey TableFunctionsImage => _TableFunctionsImage ?? (_TableFunctionsImage = new ComponentResourceKey(typeof(InternalKeys), "TableFunctionsImage"));
        public static ResourceKey TableViewImage => _TableViewImage ?? (_TableViewImage = new ComponentResourceKey(typeof(InternalKeys), "TableViewImage"));
        /// <summary>
        /// Hook is the only key in its family without a suffix. A lookup of Hook with id "Hook" is
        /// unrelated to HookMenuItem, even though one string is a prefix of the other, because ids
        /// are compared as whole strings.
        /// </summary>
        public static ResourceKey Hook => _Hook ?? (_Hook = new ComponentResourceKey(typeof(InternalKeys), "Hook"));
        public static ResourceKey HookDisabled => _HookDisabled ?? (_HookDisabled = new ComponentResourceKey(typeof(InternalKeys), "HookDisabled"));
        public static ResourceKey HookLocked => _HookLocked ?? (_HookLocked = new ComponentResourceKey(typeof(InternalKeys), "HookLocked"));
        public static ResourceKey HookPressed => _HookPressed ?? (_HookPressed = new ComponentResourceKey(typeof(InternalKeys), "HookPressed"));
        public static ResourceKey HookChanged => _HookChanged ?? (_HookChanged = new ComponentResourceKey(typeof(InternalKeys), "HookChanged"));
        public static ResourceKey HookInvalid => _HookInvalid ?? (_HookInvalid = new ComponentResourceKey(typeof(InternalKeys), "HookInvalid"));
        public static ResourceKey HookMenuItemDisabled => _HookMenuItemDisabled ?? (_HookMenuItemDisabled = new ComponentResourceKey(typeof(InternalKeys), "HookMenuItemDisabled"));
        public static ResourceKey HookMenuItem => _HookMenuItem ?? (_HookMenuItem = new ComponentResourceKey(typeof(InternalKeys), "HookMenuItem"));
        public static ResourceKey KeySwitchImage => _KeySwitchImage ?? (_KeySwitchImage = new ComponentResourceKey(typeof(InternalKeys), "KeySwitchImage"));
        public static ResourceKey MandatoryImage => _MandatoryImage ?? (_MandatoryImage = new ComponentResourceKey(typeof(InternalKeys), "MandatoryImage"));
        public static ResourceKey CalculatedImage => _CalculatedImage ?? (_CalculatedImage = new ComponentResourceKey(typeof(InternalKeys), "CalculatedImage"));
        public static ResourceKey WarningImage => _WarningImage ?? (_WarningImage = new ComponentResourceKey(typeof(InternalKeys), "WarningImage"));
        public static ResourceKey ErrorImage => _ErrorImage ?? (_ErrorImage = new ComponentResourceKey(typeof(InternalKeys), "ErrorImage"));
        public static ResourceKey MaintenanceImage => _MaintenanceImage ?? (_MaintenanceImage = new ComponentResourceKey(typeof(InternalKeys), "MaintenanceImage"));
        public static ResourceKey ManualInstructionImage => _ManualInstructionImage ?? (_ManualInstructionImage = new ComponentResourceKey(typeof(InternalKeys), "ManualInstructionImage"));
        public static ResourceKey ShiftImage => _ShiftImage ?? (_ShiftImage = new ComponentResourceKey(typeof(InternalKeys), "ShiftImage"));
        public static ResourceKey CapsImage => _CapsImage ?? (_CapsImage = new ComponentResourceKey(typeof(InternalKeys), "CapsImage"));
        public static ResourceKey KeyDeleteImage => _KeyDeleteImage ?? (_KeyDeleteImage = new ComponentResourceKey(typeof(InternalKeys), "KeyDeleteImage"));
        public static ResourceKey PositionImage => _PositionImage ?? (_PositionImage = new ComponentResourceKey(typeof(InternalKeys), "PositionImage"));
        /// <summary>
        /// The inner-shadow keys sit among the image keys but are created the same way.
        /// StandardInnerShadowFast is a different key from StandardInnerShadow declared earlier, so
        /// each needs its own entry.
        /// </summary>
        public static ResourceKey StandardInnerShadowFast => _StandardInnerShadowFast ?? (_StandardInnerShadowFast = new ComponentResourceKey(typeof(InternalKeys), "StandardInnerShadowFast"));
        public static ResourceKey SmallInnerShadowFast => _SmallInnerShadowFast ?? (_SmallInnerShadowFast = new ComponentResourceKey(typeof(InternalKeys), "SmallInnerShadowFast"));
        public static ResourceKey InnerShadowFast1 => _InnerShadowFast1 ?? (_InnerShadowFast1 = new ComponentResourceKey(typeof(InternalKeys), "InnerShadowFast1"));
        public static ResourceKey InnerShadowFast2 => _InnerShadowFast2 ?? (_InnerShadowFast2 = new ComponentResourceKey(typeof(InternalKeys), "InnerShadowFast2"));
        public static ResourceKey InnerShadowFast3 => _InnerShadowFast3 ?? (_InnerShadowFast3 = new ComponentResourceKey(typeof(InternalKeys), "InnerShadowFast3"));
        /// <summary>
        /// InnerShadowColor and MouseOverInnerShadowColor are both keys whose ids end in Color. As
        /// with the transparency keys, the suffix does not affect how the key is built or compared.
        /// </summary>
        public static ResourceKey InnerShadowColor => _InnerShadowColor ?? (_InnerShadowColor = new ComponentResourceKey(typeof(InternalKeys), "InnerShadowColor"));
        public static ResourceKey EndImage => _EndImage ?? (_EndImage = new ComponentResourceKey(typeof(InternalKeys), "EndImage"));
        public static ResourceKey CursorLeftImage => _CursorLeftImage ?? (_CursorLeftImage = new ComponentResourceKey(typeof(InternalKeys), "CursorLeftImage"));
        public static ResourceKey CursorRightImage => _CursorRightImage ?? (_CursorRightImage = new ComponentResourceKey(typeof(InternalKeys), "CursorRightImage"));
        public static ResourceKey CursorUpImage => _CursorUpImage ?? (_CursorUpImage = new ComponentResourceKey(typeof(InternalKeys), "CursorUpImage"));
        public static ResourceKey CursorDownImage => _CursorDownImage ?? (_CursorDownImage = new ComponentResourceKey(typeof(InternalKeys), "CursorDownImage"));
        public static ResourceKey PageUpImage => _PageUpImage ?? (_PageUpImage = new ComponentResourceKey(typeof(InternalKeys), "PageUpImage"));
        public static ResourceKey PageDownImage => _PageDownImage ?? (_PageDownImage = new ComponentResourceKey(typeof(InternalKeys), "PageDownImage"));
        public static ResourceKey PlusMinusImage => _PlusMinusImage ?? (_PlusMinusImage = new ComponentResourceKey(typeof(InternalKeys), "PlusMinusImage"));
        public static ResourceKey BackspaceImage => _BackspaceImage ?? (_BackspaceImage = new ComponentResourceKey(typeof(InternalKeys), "BackspaceImage"));
        public static ResourceKey ResetImage => _ResetImage ?? (_ResetImage = new ComponentResourceKey(typeof(InternalKeys), "ResetImage"));
        public static ResourceKey ClearImage => _ClearImage ?? (_ClearImage = new ComponentResourceKey(typeof(InternalKeys), "ClearImage"));
        public static ResourceKey FolderImage => _FolderImage ?? (_FolderImage = new ComponentResourceKey(typeof(InternalKeys), "FolderImage"));
        public static ResourceKey FolderUpImage => _FolderUpImage ?? (_FolderUpImage = new ComponentResourceKey(typeof(InternalKeys), "FolderUpImage"));
        public static ResourceKey FolderCreateImage => _FolderCreateImage ?? (_FolderCreateImage = new ComponentResourceKey(typeof(InternalKeys), "FolderCreateImage"));
        public static ResourceKey RenameImage => _RenameImage ?? (_RenameImage = new ComponentResourceKey(typeof(InternalKeys), "RenameImage"));
        public static ResourceKey DeleteFileImage => _DeleteFileImage ?? (_DeleteFileImage = new ComponentResourceKey(typeof(InternalKeys), "DeleteFileImage"));
        public static ResourceKey FileSettingsImage => _FileSettingsImage ?? (_FileSettingsImage = new ComponentResourceKey(typeof(InternalKeys), "FileSettingsImage"));
        public static ResourceKey LightNoseImage => _LightNoseImage ?? (_LightNoseImage = new ComponentResourceKey(typeof(InternalKeys), "LightNoseImage"));
        public static ResourceKey DarkNoseImage => _DarkNoseImage ?? (_DarkNoseImage = new ComponentResourceKey(typeof(InternalKeys), "DarkNoseImage"));
        public static ResourceKey PreviewImage => _PreviewImage ?? (_PreviewImage = new ComponentResourceKey(typeof(InternalKeys), "PreviewImage"));
        public static ResourceKey ClosePreviewImage => _ClosePreviewImage ?? (_ClosePreviewImage = new ComponentResourceKey(typeof(InternalKeys), "ClosePreviewImage"));
        public static ResourceKey MoreParameterImage => _MoreParameterImage ?? (_MoreParameterImage = new ComponentResourceKey(typeof(InternalKeys), "MoreParameterImage"));
        public static ResourceKey TabImage => _TabImage ?? (_TabImage = new ComponentResourceKey(typeof(InternalKeys), "TabImage"));
        public static ResourceKey EnterImage => _EnterImage ?? (_EnterImage = new ComponentResourceKey(typeof(InternalKeys), "EnterImage"));
        public static ResourceKey ChangeKeyboardImage => _ChangeKeyboardImage ?? (_ChangeKeyboardImage = new ComponentResourceKey(typeof(InternalKeys), "ChangeKeyboardImage"));
        /// <summary>
        /// The four Message image keys differ only in the word between Message and Image. An entry
        /// defined for MessageErrorImage does not answer a lookup of the plain ErrorImage key
        /// declared above, and the reverse also holds.
        /// </summary>
        public static ResourceKey MessageErrorImage => _MessageErrorImage ?? (_MessageErrorImage = new ComponentResourceKey(typeof(InternalKeys), "MessageErrorImage"));
        public static ResourceKey MessageExclamationImage => _MessageExclamationImage ?? (_MessageExclamationImage = new ComponentResourceKey(typeof(InternalKeys), "MessageExclamationImage"));
        public static ResourceKey MessageInformationImage => _MessageInformationImage ?? (_MessageInformationImage = new ComponentResourceKey(typeof(InternalKeys), "MessageInformationImage"));
        public static ResourceKey MessageQuestionImage => _MessageQuestionImage ?? (_MessageQuestionImage = new ComponentResourceKey(typeof(InternalKeys), "MessageQuestionImage"));
        public static ResourceKey EnterHierarchyImage => _EnterHierarchyImage ?? (_EnterHierarchyImage = new ComponentResourceKey(typeof(InternalKeys), "EnterHierarchyImage"));
        public static ResourceKey FilterImage => _FilterImage ?? (_FilterImage = new ComponentResourceKey(typeof(InternalKeys), "FilterImage"));
        public static ResourceKey GroupImage => _GroupImage ?? (_GroupImage = new ComponentResourceKey(typeof(InternalKeys), "GroupImage"));
        public static ResourceKey ViewImage => _ViewImage ?? (_ViewImage = new ComponentResourceKey(typeof(InternalKeys), "ViewImage"));
        public static ResourceKey SearchImage => _SearchImage ?? (_SearchImage = new ComponentResourceKey(typeof(InternalKeys), "SearchImage"));
        /// <summary>
        /// From here to VolumeImage the owner type is Keys rather than InternalKeys. For example,
        /// this getter yields a key equal to one built from Keys with id "ArrowUpImage" and unequal
        /// to one built from InternalKeys with the same id. The owner also makes WPF search the
        /// theme dictionaries of the assembly that contains Keys.
        /// </summary>
        public static ResourceKey ArrowUpImage => _ArrowUpImage ?? (_ArrowUpImage = new ComponentResourceKey(typeof(Keys), "ArrowUpImage"));
        /// <summary>
        /// Each Invalid arrow key is separate from its plain arrow key; ArrowUpImage and
        /// ArrowUpInvalidImage need two entries, both keyed with owner Keys.
        /// </summary>
        public static ResourceKey ArrowUpInvalidImage => _ArrowUpInvalidImage ?? (_ArrowUpInvalidImage = new ComponentResourceKey(typeof(Keys), "ArrowUpInvalidImage"));
        public static ResourceKey ArrowDownImage => _ArrowDownImage ?? (_ArrowDownImage = new ComponentResourceKey(typeof(Keys), "ArrowDownImage"));
        public static ResourceKey ArrowDownInvalidImage => _ArrowDownInvalidImage ?? (_ArrowDownInvalidImage = new ComponentResourceKey(typeof(Keys), "ArrowDownInvalidImage"));
        public static ResourceKey ArrowLeftImage => _ArrowLeftImage ?? (_ArrowLeftImage = new ComponentResourceKey(typeof(Keys), "ArrowLeftImage"));
        public static ResourceKey ArrowLeftInvalidImage => _ArrowLeftInvalidImage ?? (_ArrowLeftInvalidImage = new ComponentResourceKey(typeof(Keys), "ArrowLeftInvalidImage"));
        public static ResourceKey ArrowRightImage => _ArrowRightImage ?? (_ArrowRightImage = new ComponentResourceKey(typeof(Keys), "ArrowRightImage"));
        public static ResourceKey ArrowRightInvalidImage => _ArrowRightInvalidImage ?? (_ArrowRightInvalidImage = new ComponentResourceKey(typeof(Keys), "ArrowRightInvalidImage"));
        /// <summary>
        /// ComputerImage and VolumeImage also take Keys as owner, like the arrow keys just above.
        /// Their matching dictionary entries must therefore use Keys, not InternalKeys, as
        /// TypeInTargetAssembly.
        /// </summary>
        public static ResourceKey ComputerImage => _ComputerImage ?? (_ComputerImage = new ComponentResourceKey(typeof(Keys), "ComputerImage"));
        public static ResourceKey VolumeImage => _VolumeImage ?? (_VolumeImage = new ComponentResourceKey(typeof(Keys), "VolumeImage"));
        /// <summary>
        /// Ownership returns to InternalKeys here and stays so through the last getter. The table
        /// state keys resolve against this class's assembly, not the one holding Keys.
        /// </summary>
        public static ResourceKey TableAbortStateImage => _TableAbortStateImage ?? (_TableAbortStateImage = new ComponentResourceKey(typeof(InternalKeys), "TableAbortStateImage"));
        public static ResourceKey TableActualStateImage => _TableActualStateImage ?? (_TableActualStateImage = new ComponentResourceKey(typeof(InternalKeys), "TableActualStateImage"));
        public static ResourceKey TableFinishedStateImage => _TableFinishedStateImage ?? (_TableFinishedStateImage = new ComponentResourceKey(typeof(InternalKeys), "TableFinishedStateImage"));
        public static ResourceKey TableErrorStateImage => _TableErrorStateImage ?? (_TableErrorStateImage = new ComponentResourceKey(typeof(InternalKeys), "TableErrorStateImage"));
        public static ResourceKey TablePreviewStateImage => _TablePreviewStateImage ?? (_TablePreviewStateImage = new ComponentResourceKey(typeof(InternalKeys), "TablePreviewStateImage"));
        public static ResourceKey TableLockStateImage => _TableLockStateImage ?? (_TableLockStateImage = new ComponentResourceKey(typeof(InternalKeys), "TableLockStateImage"));
        public static ResourceKey TableValidStateImage => _TableValidStateImage ?? (_TableValidStateImage = new ComponentResourceKey(typeof(InternalKeys), "TableValidStateImage"));
        public static ResourceKey TableDeletedStateImage => _TableDeletedStateImage ?? (_TableDeletedStateImage = new ComponentResourceKey(typeof(InternalKeys), "TableDeletedStateImage"));
        public static ResourceKey TableNewStateImage => _TableNewStateImage ?? (_TableNewStateImage = new ComponentResourceKey(typeof(InternalKeys), "TableNewStateImage"));
        public static ResourceKey TableChangedStateImage => _TableChangedStateImage ?? (_TableChangedStateImage = new ComponentResourceKey(typeof(InternalKeys), "TableChangedStateImage"));
        /// <summary>
        /// ZoomAllImage ends the image keys. It is cached in _ZoomAllImage like every other key and
        /// is unrelated to the table state images before it.
        /// </summary>
        public static ResourceKey ZoomAllImage => _ZoomAllImage ?? (_ZoomAllImage = new ComponentResourceKey(typeof(InternalKeys), "ZoomAllImage"));

        /// <summary>
        /// The three style keys are returned as plain ResourceKey objects. Applying them, for
        /// instance as a Style through a resource reference, works only if the entry under the key
        /// really is a Style whose target type fits the element.
        /// </summary>
        public static ResourceKey MenuItemStyle => _MenuItemStyle ?? (_MenuItemStyle = new ComponentResourceKey(typeof(InternalKeys), "MenuItemStyle"));
        public static ResourceKey ContextMenuStyle => _ContextMenuStyle ?? (_ContextMenuStyle = new ComponentResourceKey(typeof(InternalKeys), "ContextMenuStyle"));
        public static ResourceKey ScrollBarStyle => _ScrollBarStyle ?? (_ScrollBarStyle = new ComponentResourceKey(typeof(InternalKeys), "ScrollBarStyle"));


        /// <summary>
        /// Storyboard keys are created on first read like the others. Two consumers that read
        /// StoryboardPlopUp receive the same key object, and what they get from a lookup with it is
        /// decided by the resource system, not by this class.
        /// </summary>
        public static ResourceKey StoryboardPlopUp => _StoryboardPlopUp ?? (_StoryboardPlopUp = new ComponentResourceKey(typeof(InternalKeys), "StoryboardPlopUp"));
        public static ResourceKey StoryboardScaleUp => _StoryboardScaleUp ?? (_StoryboardScaleUp = new ComponentResourceKey(typeof(InternalKeys), "StoryboardScaleUp"));
        public static ResourceKey StoryboardScaleDown => _StoryboardScaleDown ?? (_StoryboardScaleDown = new ComponentResourceKey(typeof(InternalKeys), "StoryboardScaleDown"));
        public static ResourceKey StoryboardKeyBigFadeout => _StoryboardKeyBigFadeout ?? (_StoryboardKeyBigFadeout = new ComponentResourceKey(typeof(InternalKeys), "StoryboardKeyBigFadeout"));
        public static ResourceKey StoryboardKeySwitchRequired => _StoryboardKeySwitchRequired ?? (_StoryboardKeySwitchRequired = new ComponentResourceKey(typeof(InternalKeys), "StoryboardKeySwitchRequired"));
        public static ResourceKey StoryboardKeySmallFadeIn => _StoryboardKeySmallFadeIn ?? (_StoryboardKeySmallFadeIn = new ComponentResourceKey(typeof(InternalKeys), "StoryboardKeySmallFadeIn"));
        public static ResourceKey StoryboardKeySmallFadeout => _StoryboardKeySmallFadeout ?? (_StoryboardKeySmallFadeout = new ComponentResourceKey(typeof(InternalKeys), "StoryboardKeySmallFadeout"));
        public static ResourceKey StoryboardLockFadeIn => _StoryboardLockFadeIn ?? (_StoryboardLockFadeIn = new ComponentResourceKey(typeof(InternalKeys), "StoryboardLockFadeIn"));
        public static ResourceKey StoryboardLockFadeout => _StoryboardLockFadeout ?? (_StoryboardLockFadeout = new ComponentResourceKey(typeof(InternalKeys), "StoryboardLockFadeout"));

        /// <summary>
        /// DataGridColumnHeaderStyle and DataGridCellStyle are standalone keys, separate from the
        /// per-column families that follow. Each of these two keys resolves only through its own
        /// entry.
        /// </summary>
        public static ResourceKey DataGridColumnHeaderStyle => _DataGridColumnHeaderStyle ?? (_DataGridColumnHeaderStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridColumnHeaderStyle"));
        public static ResourceKey DataGridCellStyle => _DataGridCellStyle ?? (_DataGridCellStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridCellStyle"));

        /// <summary>
        /// Unlike its neighbours this id has no DataGrid prefix. It is therefore a different key
        /// from DataGridNumberColumnSmallStyle on the following lines, and a dictionary entry for
        /// one does not satisfy the other.
        /// </summary>
        public static ResourceKey NumberColumnSmallStyle => _NumberColumnSmallStyle ?? (_NumberColumnSmallStyle = new ComponentResourceKey(typeof(InternalKeys), "NumberColumnSmallStyle"));
        /// <summary>
        /// In each column family the Editing id is a separate key from its display id.
        /// DataGridNumberColumnNormalStyle and DataGridNumberColumnNormalEditingStyle each need
        /// their own entry, and a lookup of the Editing key does not fall back to the display key.
        /// </summary>
        public static ResourceKey DataGridNumberColumnNormalStyle => _DataGridNumberColumnNormalStyle ?? (_DataGridNumberColumnNormalStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridNumberColumnNormalStyle"));
        public static ResourceKey DataGridNumberColumnNormalEditingStyle => _DataGridNumberColumnNormalEditingStyle ?? (_DataGridNumberColumnNormalEditingStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridNumberColumnNormalEditingStyle"));
        public static ResourceKey DataGridNumberColumnDoubleStyle => _DataGridNumberColumnDoubleStyle ?? (_DataGridNumberColumnDoubleStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridNumberColumnDoubleStyle"));
        public static ResourceKey DataGridNumberColumnDoubleEditingStyle => _DataGridNumberColumnDoubleEditingStyle ?? (_DataGridNumberColumnDoubleEditingStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridNumberColumnDoubleEditingStyle"));
        public static ResourceKey DataGridNumberColumnSmallStyle => _DataGridNumberColumnSmallStyle ?? (_DataGridNumberColumnSmallStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridNumberColumnSmallStyle"));
        public static ResourceKey DataGridNumberColumnSmallEditingStyle => _DataGridNumberColumnSmallEditingStyle ?? (_DataGridNumberColumnSmallEditingStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridNumberColumnSmallEditingStyle"));

        /// <summary>
        /// The text column family repeats the Normal, Double and Small sizes, each with an Editing
        /// variant, for six keys in all. Here the three display keys are declared before the three
        /// Editing keys, and that order has no effect.
        /// </summary>
        public static ResourceKey DataGridTextColumnNormalStyle => _DataGridTextColumnNormalStyle ?? (_DataGridTextColumnNormalStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridTextColumnNormalStyle"));
        public static ResourceKey DataGridTextColumnDoubleStyle => _DataGridTextColumnDoubleStyle ?? (_DataGridTextColumnDoubleStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridTextColumnDoubleStyle"));
        public static ResourceKey DataGridTextColumnSmallStyle => _DataGridTextColumnSmallStyle ?? (_DataGridTextColumnSmallStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridTextColumnSmallStyle"));
        public static ResourceKey DataGridTextColumnNormalEditingStyle => _DataGridTextColumnNormalEditingStyle ?? (_DataGridTextColumnNormalEditingStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridTextColumnNormalEditingStyle"));
        public static ResourceKey DataGridTextColumnDoubleEditingStyle => _DataGridTextColumnDoubleEditingStyle ?? (_DataGridTextColumnDoubleEditingStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridTextColumnDoubleEditingStyle"));
        public static ResourceKey DataGridTextColumnSmallEditingStyle => _DataGridTextColumnSmallEditingStyle ?? (_DataGridTextColumnSmallEditingStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridTextColumnSmallEditingStyle"));

        /// <summary>
        /// The check box family has the same six-key shape as the text family. Each getter fills
        /// only its own field, so reading one check box key leaves the other five uncreated.
        /// </summary>
        public static ResourceKey DataGridCheckBoxColumnNormalStyle => _DataGridCheckBoxColumnNormalStyle ?? (_DataGridCheckBoxColumnNormalStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridCheckBoxColumnNormalStyle"));
        public static ResourceKey DataGridCheckBoxColumnDoubleStyle => _DataGridCheckBoxColumnDoubleStyle ?? (_DataGridCheckBoxColumnDoubleStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridCheckBoxColumnDoubleStyle"));
        public static ResourceKey DataGridCheckBoxColumnSmallStyle => _DataGridCheckBoxColumnSmallStyle ?? (_DataGridCheckBoxColumnSmallStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridCheckBoxColumnSmallStyle"));
        public static ResourceKey DataGridCheckBoxColumnNormalEditingStyle => _DataGridCheckBoxColumnNormalEditingStyle ?? (_DataGridCheckBoxColumnNormalEditingStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridCheckBoxColumnNormalEditingStyle"));
        public static ResourceKey DataGridCheckBoxColumnDoubleEditingStyle => _DataGridCheckBoxColumnDoubleEditingStyle ?? (_DataGridCheckBoxColumnDoubleEditingStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridCheckBoxColumnDoubleEditingStyle"));
        public static ResourceKey DataGridCheckBoxColumnSmallEditingStyle => _DataGridCheckBoxColumnSmallEditingStyle ?? (_DataGridCheckBoxColumnSmallEditingStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridCheckBoxColumnSmallEditingStyle"));

        /// <summary>
        /// The combo box family lists NormalEditing before Normal, while other families list the
        /// display key first. Declaration order does not matter, because every key is built only
        /// when its own property is read.
        /// </summary>
        public static ResourceKey DataGridComboBoxColumnNormalEditingStyle => _DataGridComboBoxColumnNormalEditingStyle ?? (_DataGridComboBoxColumnNormalEditingStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridComboBoxColumnNormalEditingStyle"));
        public static ResourceKey DataGridComboBoxColumnNormalStyle => _DataGridComboBoxColumnNormalStyle ?? (_DataGridComboBoxColumnNormalStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridComboBoxColumnNormalStyle"));
        public static ResourceKey DataGridComboBoxColumnSmallStyle => _DataGridComboBoxColumnSmallStyle ?? (_DataGridComboBoxColumnSmallStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridComboBoxColumnSmallStyle"));
        public static ResourceKey DataGridComboBoxColumnDoubleStyle => _DataGridComboBoxColumnDoubleStyle ?? (_DataGridComboBoxColumnDoubleStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridComboBoxColumnDoubleStyle"));
        public static ResourceKey DataGridComboBoxColumnSmallEditingStyle => _DataGridComboBoxColumnSmallEditingStyle ?? (_DataGridComboBoxColumnSmallEditingStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridComboBoxColumnSmallEditingStyle"));
        public static ResourceKey DataGridComboBoxColumnDoubleEditingStyle => _DataGridComboBoxColumnDoubleEditingStyle ?? (_DataGridComboBoxColumnDoubleEditingStyle = new ComponentResourceKey(typeof(InternalKeys), "DataGridComboBoxColumnDoubleEditingStyle"));

        /// <summary>
        /// StandardTextAlignment is a key like every other; the value stored under it is not
        /// constrained by the key. A caller that casts the lookup result to an alignment enum
        /// relies on the dictionary entry holding that type.
        /// </summary>
        public static ResourceKey StandardTextAlignment => _StandardTextAlignment ?? (_StandardTextAlignment = new ComponentResourceKey(typeof(InternalKeys), "StandardTextAlignment"));

        /// <summary>
        /// This is the last key. A new key follows the same shape: a private ResourceKey field, a
        /// static property that fills it with ?? on first read, an owner type, and an id string
        /// that a dictionary entry repeats exactly.
        /// </summary>
        public static ResourceKey ActionButtonNonTouchTemplate => _ActionButtonNonTouchTemplate ?? (_ActionButtonNonTouchTemplate = new ComponentResourceKey(typeof(InternalKeys), "ActionButtonNonTouchTemplate"));

        #endregion
    }
}
