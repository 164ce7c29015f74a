/*
 * Keeps the external commands or external applications listed in one section of an INI file and
 * writes them back. GetCommands must run first: it fills m_cmdList from numbered keys and reads
 * the stored count into m_ECCount. AddCommand and RemoveCommand then edit that list while keeping
 * m_ECCount pointing at the same entries. Write clears every numbered key before writing the list
 * again. The static AddCommand and RemoveCommand run this read, edit and write sequence on a new
 * instance and return false at the first step that fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DalnoRa
{
    /// <summary>
    /// One entry held as four strings, indexed like m_paraName: name, class name, assembly,
    /// description. A slot stays null when its key was absent or empty.
    /// </summary>
    public class ExtCommand
    {
        public string[] param = new string[4 /* name, Class, assembly, desciption */];

        public ExtCommand()
        {
            for (int i = 0; i < param.Length; i++)
                param[i] = null;
        }
        /// <summary>
        /// Matches on class name and assembly only, through culture-sensitive string.Compare, so
        /// name and description are ignored and two null slots count as equal.
        /// </summary>
        public override bool Equals(object o)
        {
            ExtCommand c = o as ExtCommand;
            if (null != param && null != c)
            {
                if (null != c.param)
                {
                    return (0 == string.Compare(param[1], c.param[1])
                      && 0 == string.Compare(param[2], c.param[2]));
                }
            }
            return false;
        }

        /// <summary>
        /// True only when all four slots are null. GetCommands drops such indices, so gaps in the
        /// key numbering close up.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                for (int i = 0; i < param.Length; ++i)
                {
                    if (null != param[i])
                        return false;
                }
                return true;
            }
        }
    }

    public class RevitIniFile : IDisposable
    {
        protected string m_pathName;

        protected List<ExtCommand> m_cmdList;

        protected string[] m_paraName;
        /// <summary>
        /// Insertion point in m_cmdList. AddCommand inserts here, and the remove methods lower it
        /// when an entry before it goes. GetCommands clamps a negative stored count to 0.
        /// </summary>
        protected int m_ECCount;

        protected bool m_isExternalCommand;

        protected string m_ecName;
        protected string m_ecClassName;
        protected string m_ecAssembly;
        protected string m_ecDescription;

        protected string m_ecSectionName;
        protected string m_ecCount;

        #region CTOR

        public RevitIniFile(string pathname, bool isExternalCommand)
        {
            m_cmdList = null;

            m_pathName = pathname;
            m_isExternalCommand = isExternalCommand;

            m_ecName = "ECName";
            m_ecClassName = "ECClassName";
            m_ecAssembly = "ECAssembly";
            m_ecDescription = "ECDescription";
            m_ecSectionName = "ExternalCommands";
            m_ecCount = "ECCount";

            if (!isExternalCommand)
            {
                m_ecName = "EAName";
                m_ecClassName = "EAClassName";
                m_ecAssembly = "EAAssembly";
                m_ecDescription = "EADescription";
                m_ecSectionName = "ExternalApplications";
                m_ecCount = "EACount";
            }
            // Ordered like ExtCommand.param, so a key is a prefix plus an index; for example,
            // ECClassName7 holds slot 1 of entry 7.
            m_paraName = new string[] { m_ecName, m_ecClassName, m_ecAssembly, m_ecDescription };
        }
        #endregion // CTOR

        /// <summary>
        /// Scans indices 0 to 99 whatever the stored count says, and needs a fresh instance, as the
        /// assertion shows. Returns null for a null path or when any read throws; otherwise it
        /// returns the list, which may be empty.
        /// </summary>
        public List<ExtCommand> GetCommands()
        {
            System.Diagnostics.Debug.Assert(null == m_cmdList);

            if (null == m_pathName)
                return null;

            m_cmdList = new List<ExtCommand>();
            m_ECCount = Module1.GetPrivateProfileInt(m_ecSectionName, m_ecCount, 0, m_pathName);
            if (m_ECCount < 0) m_ECCount = 0;

            try
            {
                for (int i = 0; i < 100; i++)
                {
                    ExtCommand cmd = new ExtCommand();

                    for (int j = 0; j < 4; j++)
                    {
                        string paraKey = m_paraName[j] + Convert.ToString(i);

                        int nSize = 250;
                        StringBuilder sb = new StringBuilder(nSize);

                        Module1.GetPrivateProfileString(m_ecSectionName, paraKey, "", sb, nSize, m_pathName);

                        // An absent key yields the empty default, so an absent key and an empty
                        // value both leave the slot null.
                        if ("" != sb.ToString())
                        {
                            cmd.param[j] = sb.ToString();
                        }
                    }
                    if (!cmd.IsEmpty)
                    {
                        m_cmdList.Add(cmd);
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                return null;
            }

            return m_cmdList;
        }

        /// <summary>
        /// Returns false for a null path or a file that does not exist, so it never creates the
        /// file. Needs GetCommands to have run.
        /// </summary>
        public bool Write()
        {
            System.Diagnostics.Debug.Assert(null != m_pathName && null != m_cmdList);

            if (null == m_pathName)
                return false;

            if (System.IO.File.Exists(m_pathName))
            {
                // An empty list writes a null key and value for the section and stops, so no count
                // or entries follow.
                if (m_cmdList.Count < 1)
                {
                    Module1.WritePrivateProfileStringW(m_ecSectionName,
                        null, null, m_pathName);
                    return true;
                }

                int cnt = m_cmdList.Count;
                m_ECCount = cnt;

                Module1.WritePrivateProfileStringW(m_ecSectionName, m_ecCount,
                    Convert.ToString(cnt), m_pathName);

                // Passes null for all 400 possible keys, four names times indices 0 to 99, before
                // writing, so entries shifted down by a removal leave no old numbered keys behind.
                for (int i = 0; i < 100; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        Module1.WritePrivateProfileStringW(m_ecSectionName,
                            m_paraName[j] + Convert.ToString(i), null, m_pathName);
                    }
                }

                for (int i = 0; i < m_cmdList.Count; i++)
                {
                    ExtCommand cmd = m_cmdList[i];

                    for (int j = 0; j < 4; j++)
                    {
                        string paraKey;

                        // Below 100 entries, keys are numbered from 1; for example, three entries
                        // give suffixes 1, 2 and 3. At 100 entries they start at 0, so the last
                        // entry still lands on 99.
                        if (m_ECCount >= 100)
                            paraKey = m_paraName[j] + Convert.ToString(i);
                        else
                            paraKey = m_paraName[j] + Convert.ToString(i + 1);

                        if (null != cmd.param[j])
                        {
                            Module1.WritePrivateProfileStringW(m_ecSectionName,
                                paraKey, cmd.param[j], m_pathName);
                        }
                        else
                        {
                            Module1.WritePrivateProfileStringW(m_ecSectionName,
                                paraKey, null, m_pathName);
                        }
                    }
                }

                return true;
            }

            return false;
        }

        public static bool AddCommand(string pathname,
            string ecName, string ecClassname, string ecAssembly, string ecDescription, bool isExternalCommand)
        {
            RevitIniFile cmds = new RevitIniFile(pathname, isExternalCommand);

            if (null == cmds)
                return false;

            if (null == cmds.GetCommands())
                return false;

            if (!cmds.AddCommand(ecName, ecClassname, ecAssembly, ecDescription))
                return false;

            return cmds.Write();
        }

        /// <summary>
        /// Refuses a null class name or a list not yet read. Entries with the same class name are
        /// removed first, so each class name appears once.
        /// </summary>
        public bool AddCommand(string ecName, string ecClassname,
            string ecAssembly, string ecDescription)
        {
            if (null == m_cmdList || null == ecClassname)
                return false;

            ExtCommand newCmd = new ExtCommand();

            if (null == newCmd)
                return false;

            newCmd.param[0] = ecName;
            newCmd.param[1] = ecClassname;
            newCmd.param[2] = ecAssembly;
            newCmd.param[3] = ecDescription;

            RemoveCommandIfSameClassNameExists(ecClassname);

            //  just overwrite last entry in filled queue
            if (100 == m_cmdList.Count)
            {
                m_cmdList.RemoveAt(99);
                m_cmdList.Add(newCmd);
            }
            else
            {
                // With m_ECCount at 3 and five entries, the new one becomes the fourth, right
                // after the counted ones. A count at or past the end appends.
                int index = m_ECCount;

                if (index < m_cmdList.Count)
                    m_cmdList.Insert(index, newCmd);
                else
                    m_cmdList.Add(newCmd);

                ++m_ECCount;
            }
            return true;
        }

        public static bool RemoveCommand(string pathname,
            string ecName, string ecClassname, string ecAssembly, bool isExternalCommand)
        {
            RevitIniFile cmds = new RevitIniFile(pathname, isExternalCommand);

            if (null == cmds)
                return false;

            if (null == cmds.GetCommands())
                return false;

            if (!cmds.RemoveCommand(ecName, ecClassname, ecAssembly))
                return false;

            return cmds.Write();
        }

        /// <summary>
        /// Matching goes through Equals, so the name in the probe is ignored and only class name
        /// and assembly decide. Every match is removed, and true means at least one existed.
        /// </summary>
        public bool RemoveCommand(string ecName, string ecClassname, string ecAssembly)
        {
            if (null == m_cmdList)
                return false;

            ExtCommand cmd = new ExtCommand();

            if (null == cmd)
                return false;

            cmd.param[0] = ecName;
            cmd.param[1] = ecClassname;
            cmd.param[2] = ecAssembly;

            bool rc = false;

            if (m_cmdList.Contains(cmd))
            {
                rc = true;

                do
                {
                    int index = m_cmdList.IndexOf(cmd);

                    // Lowered before removal when the entry sits before m_ECCount, which keeps
                    // AddCommand's insertion point between the same neighbours.
                    if (index < m_ECCount)
                        --m_ECCount;

                    m_cmdList.Remove(cmd);
                }
                while (m_cmdList.Contains(cmd));
            }

            return rc;
        }

        /// <summary>
        /// Compares class names with ==, which is ordinal and case-sensitive, unlike Equals.
        /// </summary>
        public bool RemoveCommandIfSameClassNameExists(string ecClassname)
        {
            bool result = false;

            for (int i = 0; i < m_cmdList.Count; ++i)
            {
                if (m_cmdList[i].param[1] == ecClassname)
                {
                    m_cmdList.RemoveAt(i);

                    if (i < m_ECCount)
                        --m_ECCount;

                    result = true;
                    // Steps back so the entry shifted into slot i is checked too; matches at 2 and
                    // 3 are both removed.
                    i--;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null for an absent or empty value, and reads through the same 250-character
        /// buffer as GetCommands.
        /// </summary>
        public static string GetStringFromIni(string section, string key,
                                     string fileName)
        {
            int nSize = 250;
            StringBuilder sb = new StringBuilder(nSize);

            Module1.GetPrivateProfileString(section, key, "", sb, nSize, fileName);

            if ("" == sb.ToString())
                return null;

            return sb.ToString();
        }

        public static int GetIntegralFromIni(string section, string key,
                                     string fileName)
        {
            return Module1.GetPrivateProfileInt(section, key, 0, fileName);
        }

        #region IDisposable Interface Implementation

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion // IDisposable Interface Implementation
    }
}
