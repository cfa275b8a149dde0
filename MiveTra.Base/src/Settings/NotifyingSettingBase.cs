/*
 * Identity (scope, path, key) and change hook that ApplicationSettings uses to signal saved
 * values.
 */
namespace MiveTra.Base.Settings {
    abstract class NotifyingSettingBase {
        public Scope InternalScope { get; set; }
        public string InternalPath { get; set; }
        public string InternalKey { get; set; }
        internal abstract void InvokeSettingChanged();
    }
}
