/*
 * Keeps one process-wide set of machine details (date, version, serial, and top and left offsets),
 * reached through getInstance, which creates the single object on first use. The values are plain
 * stored fields with matching set and get methods; nothing is loaded or checked here, so each
 * getter returns null or 0 until its setter has run.
 */
namespace FENTADOR
{
    class MachineInfo
    {
        private static MachineInfo instance;
        private string m_strDate;
        private string m_strVersion;
        private string m_strSerial;
        private float m_fTopOffset;
        private float m_fLeftOffset;

        /// <summary>
        /// Created lazily on first access, and the private constructor makes this the only way to
        /// get an instance.
        /// </summary>
        public static MachineInfo getInstance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MachineInfo();
                }
                return instance;
            }
        }

        private MachineInfo()
        {

        }

        public void setDate(string strDate)
        {
            m_strDate = strDate;
        }

        public string getDate()
        {
            return m_strDate;
        }

        public void setVersion(string strVersion)
        {
            m_strVersion = strVersion;
        }

        public string getVersion()
        {
            return m_strVersion;
        }

        public void setSerial(string strSerial)
        {
            m_strSerial = strSerial;
        }

        public string getSerial()
        {
            return m_strSerial;
        }

        public void setTopOffset(float fTopOffset)
        {
            m_fTopOffset = fTopOffset;
        }

        public float getTopOffset()
        {
            return m_fTopOffset;
        }

        public void setLeftOffset(float fLeftOffset)
        {
            m_fLeftOffset = fLeftOffset;
        }

        public float getLeftOffset()
        {
            return m_fLeftOffset;
        }
    }
}
