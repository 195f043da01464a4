/*
 * Gates an AutoCAD plug-in on a per-machine license. When AutoCAD loads the assembly, and again on
 * the IsoRun command, Program.Load first resets a license flag under the current user's registry
 * hive to "0". It then checks network availability and asks Persons.GetPerson whether the database
 * accepts this machine's MAC address, which Computers supplies. On success the flag becomes "1";
 * otherwise a form is shown and the caller prints a failure message in the editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AutoDeskApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using OtherApplication =  System.Windows.Forms.Application;
using AutoLine = Autodesk.AutoCAD.DatabaseServices.Line;
using WindowApplication = System.Windows.Forms.Application;
using Microsoft.Win32;
using System.Windows.Forms;



namespace LoadISOreg
{
    public class Computers
    {
        public string Mac { get; set; }
        public string CompName { get; set; }
        /// <summary>
        /// Uses only the first interface enumerated, formatting its address bytes as two-digit
        /// uppercase hex joined by dashes, e.g. bytes 0x0A,0x1B give "0A-1B"; returns null when
        /// there are no interfaces.
        /// </summary>
        public static string GetMacAddress()
        {
            string macAddresses = "";
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
               macAddresses = string.Join("-", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
               return macAddresses;
            }
            return null;
        }
        public static string GetComputer() 
        {
            return Environment.MachineName; 
        }
    }
    public class LoadISOreg : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        /// <summary>
        /// Lets the user rerun the same check that Initialize performs on load.
        /// </summary>
        [CommandMethod("IsoRun")]
        public void Registration()
        {
            Editor ed = AutoDeskApplication.DocumentManager.MdiActiveDocument.Editor;
            bool isSignUp = Program.Load();
            if (!isSignUp) ed.WriteMessage("\nRegistration not success!");
        }
        /// <summary>
        /// Called by AutoCAD when the assembly loads; it needs an active document to get the editor
        /// for the message.
        /// </summary>
        public void Initialize()
        {
            Editor ed = AutoDeskApplication.DocumentManager.MdiActiveDocument.Editor;
            bool isSignUp = Program.Load();
            if (!isSignUp) ed.WriteMessage("\nRegistration not success!");
        }
        public void Terminate()
        {
        }

    }

    public class Persons
    {
        /// <summary>
        /// Connection and command are fields, so one Persons instance reuses a single command, and
        /// its parameters are cleared on each call.
        /// </summary>
        System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection("Data Source=sqlhost.example;Initial Catalog=sampledb;User ID=<user>; Password=<password>");
        System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
        public bool GetPerson()
        {
            cmd.Connection = con;
            string mac = Computers.GetMacAddress();

            List<string> LGet = new List<string>();
            
            con.Open();

                cmd.CommandText = "select * from Persons where (Mac=@mac)";
                cmd.Parameters.Clear();
                // A null MAC is sent as an empty string so the parameter always has a value.
                cmd.Parameters.AddWithValue("@mac", mac ?? "");
                cmd.ExecuteNonQuery();

                System.Data.SqlClient.SqlDataReader read = cmd.ExecuteReader();

                while (read.Read())
                {
                    // Collects the eighth column of every matching row as text.
                    LGet.Add(read[7].ToString());
                }

                read.Close();

            con.Close();

            // Access is denied when nothing matches or when any matching row holds "0" in that
            // column.
            if (LGet.Count == 0 || LGet.Contains("0"))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    public class Program 
    {
        public static bool Load()
        {
            string user = "Software";
            string businessAppName = "iso";
            string regKeyPath = String.Format(@"{0}\{1}", user, businessAppName);
            // Opened writable; the result is null when the key does not exist yet.
            RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(regKeyPath, true);
            if (registryKey != null)
            {
                // The flag is reset before every check, so any failed or interrupted check leaves
                // "0".
                registryKey.SetValue("license", "0");
            }
            else
            {
                RegistryKey newRegistryKey = Registry.CurrentUser.CreateSubKey(regKeyPath);
                newRegistryKey.SetValue("license", "0");
                newRegistryKey.Close();
            }


                bool IsServerConnected = NetworkInterface.GetIsNetworkAvailable();

                // Only local network availability is tested here, not whether the database can be
                // reached.
                if (!IsServerConnected)
                {
                    
                    MessageBox.Show("Internet connection not available");
                    return false;
                }
                Persons p = new Persons();

                if (!p.GetPerson())
                {
                    Form1 form1 = new Form1();
                    // Runs a message loop until the form closes, and only then does Load return
                    // false.
                    WindowApplication.Run(form1);
               
                    return false;
                }

                else
                {
                    // When the key had to be created above, registryKey is still null, so it is
                    // reopened writable here.
                    registryKey = registryKey ?? Registry.CurrentUser.OpenSubKey(regKeyPath, true);
                    registryKey.SetValue("license", "1");
                    return true;
                }       
        }
    }
}
