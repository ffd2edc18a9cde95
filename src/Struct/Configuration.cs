/*
 * Holds UI state for data binding: whether the main panel and two buttons are enabled, two page
 * numbers, a connection flag, and whether each of several panels is visible. Each public property
 * stores its value in a backing field and then raises PropertyChanged with its own name, so bound
 * views re-read it. The constructor sets a starting layout where only the home panel shows and the
 * main panel is disabled. Views update only through the setters, so writing a backing field
 * directly leaves them showing the old value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Norremex.Gpro.Struct
{
    /// <summary>
    /// Implements INotifyPropertyChanged so WPF bindings listen for changes on this instance.
    /// </summary>
    class Configuration : INotifyPropertyChanged
    {
        /// <summary>
        /// Sets the starting layout by writing backing fields, so no PropertyChanged events fire
        /// during construction.
        /// </summary>
        public Configuration()
        {
            // The main panel starts disabled until some caller sets MainPanelIsEnabled to true.
            mainPanelIsEnabled = false;

            // The home panel is the only panel made visible at start. The rest are collapsed, so
            // they take no layout space.
            homePanelVisibility = Visibility.Visible;
            disclaimerPanelVisibility = Visibility.Collapsed;
            grayScaleMaskVisibility = Visibility.Collapsed;
            setBTPWPanelVisibility = Visibility.Collapsed;
            reUpdatePanelVisibility = Visibility.Collapsed;
            searchingPanelVisibility = Visibility.Collapsed;
            needUpdatePanelVisibility = Visibility.Collapsed;
            updateFailedPanelVisibility = Visibility.Collapsed;
            updatingPanelVisibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Stays null until a binding or handler subscribes. Each setter checks for null before
        /// raising it, so setting a property with no listeners is a no-op beyond the store.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Not set in the constructor, so it starts as false.
        /// </summary>
        bool onConnected;
        public bool OnConnected
        {
            get { return onConnected; }
            set
            {
                onConnected = value;
                // Raises the event on every set, even when the new value equals the old one. The
                // string must match the property name exactly, or bindings to this property will
                // not refresh.
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("OnConnected"));
            }
        }

        /// <summary>
        /// Starts at 1. It is a float, so bindings and callers see fractional values unchanged and
        /// nothing here rounds or bounds them.
        /// </summary>
        private float _MainPageNo = 1;
        public float MainPageNo
        {
            get { return _MainPageNo; }
            set
            {
                _MainPageNo = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("MainPageNo"));
            }
        }

        /// <summary>
        /// Starts at 1 like MainPageNo. It is stored and raised in the same way, with no range
        /// check.
        /// </summary>
        private float _SetupPageNo = 1;
        public float SetupPageNo
        {
            get { return _SetupPageNo; }
            set
            {
                _SetupPageNo = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("SetupPageNo"));
            }
        }

        /// <summary>
        /// Both button flags start enabled through their field initializers rather than the
        /// constructor. The event name keeps the lowercase property spelling, so it still matches.
        /// </summary>
        private bool _btnParameterIsEnabled = true;
        public  bool btnParameterIsEnabled
        {
            get { return _btnParameterIsEnabled; }
            set
            {
                _btnParameterIsEnabled = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("btnParameterIsEnabled"));
            }
        }

        private bool _btnSettingIsEnabled = true;
        public bool btnSettingIsEnabled
        {
            get { return _btnSettingIsEnabled; }
            set
            {
                _btnSettingIsEnabled = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("btnSettingIsEnabled"));
            }
        }

        /// <summary>
        /// Initialized to false in the constructor. A binding to MainPanelIsEnabled reads false
        /// until a caller changes it.
        /// </summary>
        bool mainPanelIsEnabled;
        public bool MainPanelIsEnabled
        {
            get { return mainPanelIsEnabled; }
            set
            {
                mainPanelIsEnabled = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("MainPanelIsEnabled"));
            }
        }

        /// <summary>
        /// Uses System.Windows.Visibility, so bound elements can be Visible, Hidden, or Collapsed.
        /// </summary>
        Visibility homePanelVisibility;
        public Visibility HomePanelVisibility
        {
            get { return homePanelVisibility; }
            set
            {
                homePanelVisibility = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("HomePanelVisibility"));
            }
        }


        private Visibility disclaimerPanelVisibility;
        public Visibility DisclaimerPanelVisibility
        {
            get { return disclaimerPanelVisibility; }
            set
            {
                disclaimerPanelVisibility = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("DisclaimerPanelVisibility"));
            }
        }

        private Visibility grayScaleMaskVisibility;
        public Visibility GrayScaleMaskVisibility
        {
            get { return grayScaleMaskVisibility; }
            set
            {
                grayScaleMaskVisibility = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("GrayScaleMaskVisibility"));
            }
        }

        private Visibility setBTPWPanelVisibility;
        public Visibility SetBTPWPanelVisibility
        {
            get { return setBTPWPanelVisibility; }
            set
            {
                setBTPWPanelVisibility = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("SetBTPWPanelVisibility"));
            }
        }

        private Visibility reUpdatePanelVisibility;
        public Visibility ReUpdatePanelVisibility
        {
            get { return reUpdatePanelVisibility; }
            set
            {
                reUpdatePanelVisibility = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ReUpdatePanelVisibility"));
            }
        }

        private Visibility searchingPanelVisibility;
        public Visibility SearchingPanelVisibility
        {
            get { return searchingPanelVisibility; }
            set
            {
                searchingPanelVisibility = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("SearchingPanelVisibility"));
            }
        }

        /// <summary>
        /// Not assigned in the constructor, so it keeps the enum default, which is Visible. It
        /// starts shown while the other non-home panels start collapsed.
        /// </summary>
        private Visibility fwVersionPanelVisibility;
        public Visibility FwVersionPanelVisibility
        {
            get { return fwVersionPanelVisibility; }
            set
            {
                fwVersionPanelVisibility = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("FwVersionPanelVisibility"));
            }
        }

        /// <summary>
        /// Collapsed at start. It becomes visible only when a caller sets
        /// NeedUpdatePanelVisibility.
        /// </summary>
        private Visibility needUpdatePanelVisibility;
        public Visibility NeedUpdatePanelVisibility
        {
            get { return needUpdatePanelVisibility; }
            set
            {
                needUpdatePanelVisibility = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("NeedUpdatePanelVisibility"));
            }
        }

        private Visibility updateFailedPanelVisibility;
        public Visibility UpdateFailedPanelVisibility
        {
            get { return updateFailedPanelVisibility; }
            set
            {
                updateFailedPanelVisibility = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("UpdateFailedPanelVisibility"));
            }
        }

        /// <summary>
        /// Collapsed at start like the other update-related panels. Nothing here keeps the panels
        /// mutually exclusive, so callers must collapse one when showing another.
        /// </summary>
        private Visibility updatingPanelVisibility;
        public Visibility UpdatingPanelVisibility
        {
            get { return updatingPanelVisibility; }
            set
            {
                updatingPanelVisibility = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("UpdatingPanelVisibility"));
            }
        }
    }
}
