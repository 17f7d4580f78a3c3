namespace lantetra.uc.content {
    using lantetra.lib;
    using lantetra.lib.controller;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;
    
    
    /// <summary>
    /// Interaction logic for Uc_EcgListBox.xaml
    /// </summary>
    public partial class Uc_EcgListBox : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.ListBox ListBox_ScanDeviceResult;
        
        private bool _contentLoaded;
        
        private static lantetra.Properties.Settings _settings = lantetra.Properties.Settings.Default;
        
        // Create an event
        public event PropertyChangedEventHandler PropertyChanged;

        // Create the OnPropertyChanged method to raise the event
        protected void OnPropertyChanged(string name) {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public SolidColorBrush _colorInactive = new SolidColorBrush(Color.FromArgb(_settings.ColorInactive.A, _settings.ColorInactive.R, _settings.ColorInactive.G, _settings.ColorInactive.B));
        public SolidColorBrush _colorBlack = new SolidColorBrush(Color.FromArgb(_settings.ColorBlack.A, _settings.ColorBlack.R, _settings.ColorBlack.G, _settings.ColorBlack.B));

        private List<ScanDeviceResultListBoxItem> _itemsSource = null;
        private EcgController _controller = null;

        #region constructor


        public Uc_EcgListBox(EcgController pController) {
            this._controller = pController;
            this.InitializeComponent();
        }
        #endregion

        #region getters and setters
        public ScanDeviceResultListBoxItem getItemFromList(Byte pAddress) {
            ScanDeviceResultListBoxItem result = null;
            if (this._itemsSource != null) {
                result = this._itemsSource.Find(x => x.DaliAddress == pAddress);
            }

            return result;
        }

        public void setItemsSource(List<ScanDeviceResultListBoxItem> pItemsSource) {
            this._itemsSource = pItemsSource;
            this.ListBox_ScanDeviceResult.ItemsSource = pItemsSource;
        }

        public void updateListItem(Byte pAddress, ScanDeviceResultListBoxItem pItem) {
            this.ListBox_ScanDeviceResult.ItemsSource = null;
            List<ScanDeviceResultListBoxItem> myScanDeviceResultListBoxItemList = this._itemsSource;
            if (myScanDeviceResultListBoxItemList != null) {
                int myIndex = myScanDeviceResultListBoxItemList.FindIndex(x => x.DaliAddress == pAddress);
                if (myIndex > -1) {
                    myScanDeviceResultListBoxItemList[myIndex] = pItem;
                    this._itemsSource = myScanDeviceResultListBoxItemList;
                    this.ListBox_ScanDeviceResult.ItemsSource = myScanDeviceResultListBoxItemList;
                }
            }
        }

        public void clearItemsSource() {
            this._itemsSource = null;
            this.ListBox_ScanDeviceResult.ItemsSource = null;
        }

        public List<ScanDeviceResultListBoxItem> getItems() {
            return this._itemsSource;
        }
        #endregion

        #region uc events
        private void ButtonDirectArcPower_ClickEventHandler(Object sender, RoutedEventArgs e) {
            if (sender is RadioButton) {
                Byte myButtonScanData = Convert.ToByte(((RadioButton)sender).Tag);
                ScanDeviceResultListBoxItem myDatabindingListBoxItem = this.getItemFromList(myButtonScanData);
                if (myDatabindingListBoxItem != null) {
                    this._controller.raiseNoIdleEvent();
                    Byte myReadRetryCount = 0;

                    if (myDatabindingListBoxItem.LightOn) {
                        myReadRetryCount = 0;
                        do {
                            if (myReadRetryCount > 0) {
                                System.Threading.Thread.Sleep(500);
                            }

                            this._controller.VelrobexInstance.dapc(myButtonScanData, 0xFE);
                            myReadRetryCount++;
                        }
                        while (!this._controller.VelrobexInstance.queryLampPowerOn(myButtonScanData) && myReadRetryCount < 5);
                    }
                    else {
                        myReadRetryCount = 0;
                        do {
                            if (myReadRetryCount > 0) {
                                System.Threading.Thread.Sleep(500);
                            }

                            this._controller.VelrobexInstance.daliOff(myButtonScanData);
                            myReadRetryCount++;
                        }
                        while (this._controller.VelrobexInstance.queryLampPowerOn(myButtonScanData) && myReadRetryCount < 5);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/VELROBEX;component/uc/content/ecg/uc_ecglistbox.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\uc\content\ecg\uc_ecglistbox.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 2:
            this.ListBox_ScanDeviceResult = ((System.Windows.Controls.ListBox)(target));
            return;
            }
            this._contentLoaded = true;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 21 "..\..\..\uc\content\ecg\uc_ecglistbox.xaml"
            ((System.Windows.Controls.RadioButton)(target)).Click += new System.Windows.RoutedEventHandler(this.ButtonDirectArcPower_ClickEventHandler);
            
            #line default
            #line hidden
            break;
            }
        }
    }
}
