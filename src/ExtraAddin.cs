/*
 * Gathers Command entries in memory and writes them as an add-in manifest at the path from
 * Module1.GetAddinFileName, replacing any earlier file. RemoveAddin deletes that file on its own
 * and reports failure as false; WriteAddin calls it first. Dispose only swaps in an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DalnoRa
{
    /// <summary>
    /// One manifest entry. A null field goes through SecurityElement.Escape as null and is written
    /// as an empty element.
    /// </summary>
    public class Command
    {
        public string m_assemblyName;
        public string m_fullClassname;
        public string m_name;
        public string m_description;
        public string m_guid;
    }

    public class RevitAddin : IDisposable
    {
        protected List<Command> m_commandArray;

        #region CTOR
        public RevitAddin()
        {
            m_commandArray = new List<Command>();
        }
        #endregion// CTOR
        /// <summary>
        /// Also the disposal path: a fresh list lets the instance be filled again after Dispose.
        /// </summary>
        void CleanUp()
        {
            m_commandArray = new List<Command>();
        }

        /// <summary>
        /// Duplicates are kept, and each becomes its own AddIn element.
        /// </summary>
        public bool AddCommand(Command command)
        {
            m_commandArray.Add(command);
            return true;
        }

        /// <summary>
        /// Returns true also when no file existed, and false only when deletion throws.
        /// </summary>
        public static bool RemoveAddin()
        {
            System.IO.FileInfo file = new System.IO.FileInfo(Module1.GetAddinFileName());
            try
            {
                if (file.Exists)
                    file.Delete();
            }
            catch (System.Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Always replaces the existing manifest and creates its folder if needed. Every entry is
        /// written as Type Command with the same VendorId, its values escaped for XML. Exceptions from
        /// the writer propagate to the caller.
        /// </summary>
        public bool WriteAddin()
        {
            // Its result is ignored, because the StreamWriter below overwrites an existing file
            // anyway or throws.
            RemoveAddin();

            System.IO.StreamWriter sw = null;
            System.IO.DirectoryInfo dir = null;

            string addinPath = Module1.GetAddinFileName();

            System.IO.FileInfo file = new System.IO.FileInfo(addinPath);
            dir = file.Directory;
            if (!dir.Exists)
                dir.Create();

            // StreamWriter's default encoding is UTF-8 without a byte order mark, which matches
            // the declaration written next.
            sw = new System.IO.StreamWriter(addinPath);
            sw.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sw.WriteLine("<RevitAddIns>");
            for (int i = 0; i < m_commandArray.Count; i++)
            {
                Command command = m_commandArray[i];
                sw.WriteLine("<AddIn Type=\"Command\">");
                sw.WriteLine("<Assembly>{0}</Assembly>", System.Security.SecurityElement.Escape(command.m_assemblyName));
                sw.WriteLine("<ClientId>{0}</ClientId>", System.Security.SecurityElement.Escape(command.m_guid));
                sw.WriteLine("<FullClassName>{0}</FullClassName>", System.Security.SecurityElement.Escape(command.m_fullClassname));
                sw.WriteLine("<Text>{0}</Text>", System.Security.SecurityElement.Escape(command.m_name));
                sw.WriteLine("<Description>{0}</Description>", System.Security.SecurityElement.Escape(command.m_description));
                sw.WriteLine("<VendorId>Norbevia IT</VendorId>");
                sw.WriteLine("</AddIn>");
            }
            sw.WriteLine("</RevitAddIns>");

            // Nothing is complete on disk until Close flushes the buffer.
            sw.Close();

            return true;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                CleanUp();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
