/*
 * Writes error lines and leveled trace lines to a text file, opening and closing it for every
 * message. Construction deletes any existing file at the chosen name, so each new log starts
 * empty.
 */
using System.IO;
namespace Belnelia.ZALDETIA.FastIterator
{
    public class FILog
    {
        #region members
        #region public members
        public FILog()
        {
            Reset();
        }
        public FILog(string fileName)
        {
            this.fileName = fileName;
            Reset();
        }
        /// <summary>
        /// Only values from 0 to 10 are kept; anything else leaves the level unchanged.
        /// </summary>
        public int Level
        {
            get { return diagnosticLevel; }
            set
            {
                if (value > -1 && value < 11)
                    diagnosticLevel = value;
            }
        }
        /// <summary>
        /// Before switching names, the current log is copied over any file at the new path, so
        /// earlier lines carry over.
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set
            {
                if (File.Exists(fileName))
                    File.Copy(fileName, value, true);
                fileName = value;
            }
        }
        public void Reset()
        {
            if (File.Exists(fileName))
                File.Delete(fileName);
        }

        public void Error(string message)
        {
            StreamWriter sw;
            if (!File.Exists(fileName))
                sw = File.CreateText(fileName);
            else
                sw = File.AppendText(fileName);
            sw.WriteLine("Error: {0}", message);
            sw.Close();
        }

        /// <summary>
        /// A line is written when its level is at or below the current level: with the default of
        /// 5, level 3 is written and level 7 is skipped.
        /// </summary>
        public void Trace(string message, int level)
        {
            if (level <= diagnosticLevel)
            {
                StreamWriter sw;
                if (!File.Exists(fileName))
                    sw = File.CreateText(fileName);
                else
                    sw = File.AppendText(fileName);
                sw.WriteLine("Information ({0}): {1}", level, message);
                sw.Close();
            }
        }
        #endregion public members
        #region protected members
        #endregion protected members
        #region private
        private string fileName = "ZALDETIAErrors.log";
        private int diagnosticLevel = 5;
        #endregion private
        #endregion members

    }
}
