/*
 * Application entry point: the constructor loads the XAML and shows MainPage, and a static
 * property opens a single DBemac instance on the file DBemac.db3 in the local application data
 * folder the first time it is read.
 */
using System;
using System.IO;
using ixvitor.Databases;
using Xamarin.Forms;

namespace ixvitor
{
    public partial class App : Application
    {
        static DBemac database;

        /// <summary>
        /// The signed-in user's store, opened in the app's data folder on first use.
        /// </summary>
        public static DBemac DBemac
        {
            get
            {
                if (database == null)
                {
                    string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    // Later reads return this same instance, so every caller shares one store.
                    database = new DBemac(Path.Combine(folder, "DBemac.db3"));
                }
                return database;
            }
        }

        public App()
        {
            InitializeComponent();
            MainPage = new Views.MainPage();
        }
    }
}
