/*
 * Lists backup files from the folder passed to the constructor and restores the chosen one over
 * the database file in the parent folder. Back_to_now adds one row per file whose name starts with
 * "sky", showing its name, a date and an hour parsed from that name. On validation, the file name
 * is read back from the selected row and copied to a temporary "bdzsk" in the backup folder. That
 * copy then replaces "bdzsk" in the parent folder. Errors are shown in message boxes rather than
 * thrown.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using System.IO;


namespace Restauration
{
  /// <summary>
  /// Logique d'interaction pour Window1.xaml
  /// </summary>
  public partial class Window1 : Window
  {
    /// <summary>
    /// Reused for each row built in Back_to_now, then reused by btValider_Click to read back the
    /// selected row.
    /// </summary>
    WrapPanel _backInfo;
    Label _titre;
    

    // Variables
    string _theRep = "";
    string leBackup = "";


    public Window1(string _rep)
      : base()
    {
      InitializeComponent();

      _theRep = _rep;

      
      Back_to_now();
    }
    /// <summary>
    /// With no folder, _theRep stays empty and the list is never filled.
    /// </summary>
    public Window1() : base()
    {
      InitializeComponent();
    }

    void Back_to_now()
    {
      try
      {
        string[] listBackup = Directory.GetFiles(_theRep);
        FileInfo leFich;

        Label lbb1, lbb2;
        string stDateBack = "";

        // Pour chaque elt on affiche NOM - DATE - HEURE
        for (int i = listBackup.Length - 1; i >= 0; i--)
        {
          // The index runs from 0 upward, so rows keep the order GetFiles returns.
          leFich = new FileInfo(listBackup[listBackup.Length - 1 - i]);
          leBackup = leFich.Name;

          if (leBackup.StartsWith("sky"))
          {
            _backInfo = new WrapPanel();

            _titre = new Label();
            _titre.Width = lbNom.Width;
            _titre.Content = leBackup;

            lbb1 = new Label();
            lbb1.Width = lbDate.Width;
            // Takes the 8 characters after the first 'P' and reads them as year, month, day;
            // "12345678" shows as "78/56/1234". A name too short throws, and the catch stops the
            // listing, keeping rows already added.
            stDateBack = leBackup.Substring(leBackup.IndexOf('P') + 1, 8);
            lbb1.Content = stDateBack.Substring(6, 2) + "/" + 
                               stDateBack.Substring(4, 2) + "/" + 
                               stDateBack.Substring(0, 4);

            lbb2 = new Label();
            lbb2.Width = lbHeure.Width;
            // The two characters after the first '-' give the hour.
            lbb2.Content = leBackup.Substring(leBackup.IndexOf('-') + 1, 2) + "H:00";



            _backInfo.Children.Add(_titre);
            _backInfo.Children.Add(lbb1);
            _backInfo.Children.Add(lbb2);

            this.lbxBackup.Items.Add(_backInfo);
          }

        }
      }
      catch (Exception ex)
      {
          MessageBox.Show(ex.Message, "Compta Mat : Restauration", MessageBoxButton.OK, MessageBoxImage.Hand);
      }
    }

    private void btValider_Click(object sender, RoutedEventArgs e)
    {

      try
      {

        if (lbxBackup.SelectedIndex != -1) 
        {
          string msg = "Voulez vous valider la restauration de vos données à la date choisie?";
          MessageBoxResult result =  MessageBox.Show(msg, "Compta Mat : Restauration Backup",
                                       MessageBoxButton.YesNo, MessageBoxImage.Question);

          if (result == MessageBoxResult.Yes)
          {
            // Removing every "\Backup" gives the parent folder that holds the live "bdzsk".
            string rep = _theRep.Replace(@"\Backup", "");
            _backInfo = lbxBackup.SelectedItem as WrapPanel;
            // The name label is child 0 because Back_to_now adds it first.
            _titre = _backInfo.Children[0] as Label;
            leBackup = _titre.Content.ToString();
            string source = _theRep + "\\bdzsk";
            string dest = Path.Combine(rep, "bdzsk");

            File.Copy(_theRep+"\\"+leBackup, _theRep+"\\bdzsk", true);
            // File.Replace needs dest to exist already; on success the temporary source is moved
            // into place.
            File.Replace(source, dest, null, true);
            File.Delete(_theRep+"\\bdzsk");
            MessageBox.Show("Validation effectuée avec succès!!!\nVous devez recharger le logiciel pour voir les modifications.",
              "Compta Mat : Restauration Backup", MessageBoxButton.OK, MessageBoxImage.Asterisk);
          }

        }
        else
        {
          MessageBox.Show("Here Choisissez un backup d'abrod parmi les disponibles!", 
                          "Compta Mat : Restauration Backup", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }
      }
      catch (Exception ex)
      {

            string msgex = ex.Message;

        // Messages containing "refusé" are replaced by a fuller explanation.
        if (msgex.Contains("refusé")) msgex = "Accès refusé : la base de données est en cours d'utilisation par un autre processus! Ou incompatibilité entre les schémas de base de données pour la restauration";
        MessageBox.Show(msgex, "Compta Mat : Restauration Backup", MessageBoxButton.OK, MessageBoxImage.Hand);
      }

    }

    private void Resto_PreviewKeyUp(object sender, KeyEventArgs e)
    {
      // Enter anywhere in the window runs the same validation.
      if (e.Key == Key.Return)
        btValider_Click(sender, e);
    }

    private void Resto_Unloaded(object sender, RoutedEventArgs e)
    {
        // Closing the window stops the dispatcher, which ends the application.
        this.Dispatcher.InvokeShutdown();
    }

  }
}
