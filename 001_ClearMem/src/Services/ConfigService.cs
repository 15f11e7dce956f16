using ClearMem.Models.Config;
using System;
using System.IO;
using System.Xml.Linq;

namespace ClearMem.Services
{
    public class ConfigService : IConfigService
    {
        /// <summary>
        /// This is a relative path, so it resolves against the current working directory.
        /// </summary>
        private const string CONFIG_PATH = "ClearMem.config";

        /// <summary>
        /// Save writes here first, then puts this file in the config's place.
        /// </summary>
        private const string TEMP_PATH = CONFIG_PATH + ".tmp";

        private IConfig _cfg;

        public ConfigService()
        {
            this.Config = new Config();
        }

        public IConfig Config
        {
            get { return this._cfg; }
            private set { this._cfg = value; }
        }

        /// <summary>
        /// Runs are kept newest first, so the first run of each path is its latest.
        /// </summary>
        public void AddRun(Run run)
        {
            this.Config.History.Runs.Insert(0, run);
        }

        public void Load()
        {
            if (!File.Exists(CONFIG_PATH))
            {
                Config = new Config();
                return;
            }

            try
            {
                using (Stream fstream = File.OpenRead(CONFIG_PATH))
                {
                    XDocument doc = XDocument.Load(fstream);
                    // A missing root element or Version attribute gives null, which is still
                    // passed to the reader factory.
                    string version = doc.Element("Config")?.Attribute("Version")?.Value;

                    // XDocument.Load has consumed the stream. Rewind so the versioned reader
                    // parses from the start.
                    fstream.Seek(0, SeekOrigin.Begin);

                    IConfigReader reader = ConfigIO.Reader(version);
                    Config = reader.Read(fstream) ?? new Config();
                }
            }
            catch
            {
                // Any read or parse error silently falls back to default settings.
                Config = new Config();
            }
        }

        public void Save()
        {
            try
            {
                // The config is written to a temporary file that then takes the place of the
                // old one, so a failed write leaves the old file whole. Exceptions are discarded
                // here, so callers see no failed write.
                using (Stream fstream = File.Create(TEMP_PATH))
                {
                    IConfigWriter writer = ConfigIO.Writer();
                    writer.Write(Config, fstream);
                }
                if (File.Exists(CONFIG_PATH))
                {
                    File.Replace(TEMP_PATH, CONFIG_PATH, null);
                }
                else
                {
                    File.Move(TEMP_PATH, CONFIG_PATH);
                }
            }
            catch
            {
            }
        }
    }
}
