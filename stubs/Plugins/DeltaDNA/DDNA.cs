// Stands in for the DeltaDNA analytics SDK (DeltaDNA.DDNA): only the user id, kept in a file under Application.persistentDataPath; sends nothing.
using System;
using System.IO;
using UnityEngine;

namespace DeltaDNA
{
    public class DDNA
    {
        static readonly DDNA s_instance = new DDNA();
        public static DDNA Instance { get { return s_instance; } }

        string m_userId;
        string m_file;

        /// <summary>Made once per data folder (a new id on first use), then read back from ddna_user_id.txt.</summary>
        public string UserID
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "ddna_user_id.txt");
                if (m_userId == null || m_file != file)
                {
                    m_file = file;
                    m_userId = File.Exists(file) ? File.ReadAllText(file).Trim() : "";
                    if (m_userId.Length == 0)
                    {
                        m_userId = Guid.NewGuid().ToString();
                        File.WriteAllText(file, m_userId);
                    }
                }
                return m_userId;
            }
        }
    }
}
