/*
 * Builds the splash window and fills its version text with the executing assembly's version
 * numbers, so version 2.1.7 shows as v2.1.7.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace lantetra
{
    /// <summary>
    /// Interaktionslogik für SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        public SplashScreen()
        {
            this.InitializeComponent();

            try
            {
                Assembly ThisAssembly = Assembly.GetExecutingAssembly();
                this.TextBlock_Version.Text = String.Concat("v"
                        , ThisAssembly.GetName().Version.Major       // MAJOR
                        , ".", ThisAssembly.GetName().Version.Minor  // MINOR
                        , ".", ThisAssembly.GetName().Version.Build  // PATCH
                        );
            }
            catch (Exception)
            {
                // Any failure while reading the version leaves the text empty, so the splash
                // window still opens.
                this.TextBlock_Version.Text = string.Empty;
            }
        }
    }
}
