/*
 * Holds one keyboard key's code together with the text it produces at the standard, Shift and
 * AltGr levels, read from the current keyboard layout through KeyboardHelper. Setting KeyCode,
 * which both constructors do, looks up the three texts and assigns them, and each property raises
 * PropertyChanged only when its value really changes. Press raises KeyPressed, whose add accessor
 * ignores a handler that is already subscribed.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace MiveTra.Base.UI.Keyboard
{
    class KeyData: INotifyPropertyChanged
    {
        private string _StandardKey;
        private string _ShiftKey;
        private string _AltGraphKey;
        private System.Windows.Input.Key _KeyCode;

        private EventHandler _KeyPressed;

        public KeyData(Key virtualKey)
        {
            // If virtualKey equals the field's default Key value, the setter sees no change, so no
            // texts are looked up and all three text properties read as empty strings.
            this.KeyCode = virtualKey;
        }

        public KeyData(int scanCode)
        {
            // The scan code is converted to a Key first, so both constructors end in the same
            // KeyCode setter and lookup.
            this.KeyCode = KeyboardHelper.ScanToKeyCode(scanCode);
        }

        #region Properties

        public string StandardKey
        {
            // A null backing field is replaced by an empty string on first read, so this getter
            // never returns null.
            get { return this._StandardKey ?? (this._StandardKey = string.Empty); }
            set
            {
                // The comparison is against the raw field, so assigning an equal string raises no
                // event.
                if (value != this._StandardKey)
                {
                    this._StandardKey = value;
                    this.OnPropertyChanged("StandardKey");
                }
            }
        }

        public string ShiftKey
        {
            get { return this._ShiftKey ?? (this._ShiftKey = string.Empty); }
            set
            {
                if (value != this._ShiftKey)
                {
                    this._ShiftKey = value;
                    this.OnPropertyChanged("ShiftKey");
                }
            }
        }

        public string AltGraphKey
        {
            get { return this._AltGraphKey ?? (this._AltGraphKey = string.Empty); }
            set
            {
                if (value != this._AltGraphKey)
                {
                    this._AltGraphKey = value;
                    this.OnPropertyChanged("AltGraphKey");
                }
            }
        }

        public System.Windows.Input.Key KeyCode
        {
            get { return this._KeyCode; }
            set
            {
                if (value != this._KeyCode)
                {
                    this._KeyCode = value;
                    // The texts are refreshed before KeyCode is announced, so a listener reacting
                    // to KeyCode already sees the matching texts.
                    this.FindKeyDescriptions(value);
                    this.OnPropertyChanged("KeyCode");
                }
            }
        }

        #endregion Properties

        #region Public Method

        /// <summary>
        /// Find the descriptions of the key in different levels (standard, shift etc.)
        /// </summary>
        private void FindKeyDescriptions(Key virtualKey)
        {
            // The layout is read on every lookup, so the texts follow whichever layout is active
            // when KeyCode is set.
            IntPtr layout = KeyboardHelper.GetKeyboardLayout();
            KeyDescription diac = KeyboardHelper.CodeToString(virtualKey, layout);
            this.StandardKey = diac.BaseText;
            this.ShiftKey = diac.ShiftText;
            this.AltGraphKey = diac.AltGraphText;
        }

        public void Press()
        {
            this.OnKeyPressed();
        }

        #endregion Public Method

        #region Help Methods

        protected void OnKeyPressed()
        {
            if( this._KeyPressed != null )
            {
                this._KeyPressed( this, EventArgs.Empty );
            }
        }

        #endregion Help Methods

        #region Events

        public event EventHandler KeyPressed
        {
            add
            {
                // Prevents the same handler from being added twice, so one Press calls it only
                // once.
                if( this._KeyPressed == null || !this._KeyPressed.GetInvocationList().Contains( value ))
                {
                    this._KeyPressed += value;
                }
            }
            remove
            {
                this._KeyPressed -= value;
            }
        }

        #endregion Events

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged( string propertyName )
        {
            // Copying to a local keeps the null check and the call on the same delegate even if a
            // handler is removed in between.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if( handler != null )
            {
                PropertyChangedEventArgs p = new PropertyChangedEventArgs( propertyName );
                handler( this, p );
            }
        }
        #endregion INotifyPropertyChanged members

    }
}
