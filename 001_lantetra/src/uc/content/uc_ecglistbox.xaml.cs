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
    public partial class Uc_EcgListBox : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged {
        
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
                }
                this.ListBox_ScanDeviceResult.ItemsSource = myScanDeviceResultListBoxItemList;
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
                    // each click switches the lamp to the other state
                    myDatabindingListBoxItem.toggleLightOn();

                    if (myDatabindingListBoxItem.LightOn) {
                        myReadRetryCount = 0;
                        do {
                            if (myReadRetryCount > 0) {
                                System.Threading.Thread.Sleep(500);
                            }

                            this._controller.ExeliqoInstance.dapc(myButtonScanData, 0xFE);
                            myReadRetryCount++;
                        }
                        while (!this._controller.ExeliqoInstance.queryLampPowerOn(myButtonScanData) && myReadRetryCount < 5);
                    }
                    else {
                        myReadRetryCount = 0;
                        do {
                            if (myReadRetryCount > 0) {
                                System.Threading.Thread.Sleep(500);
                            }

                            this._controller.ExeliqoInstance.daliOff(myButtonScanData);
                            myReadRetryCount++;
                        }
                        while (this._controller.ExeliqoInstance.queryLampPowerOn(myButtonScanData) && myReadRetryCount < 5);
                    }
                }
            }
        }
        #endregion
    }
}
