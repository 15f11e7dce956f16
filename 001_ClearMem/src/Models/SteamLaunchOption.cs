namespace ClearMem.Models
{
    using System.Diagnostics;
    using System.Globalization;

    /**
     * \brief    Steam launch using an id at specified executable
     */

    public class SteamLaunchOption : ILaunchOption
    {
        /**
         * \brief    The identifier of the steam game.
         *
         */
        private readonly int steamId;

        /**
         * \brief   Constructor
         *
         * \param    steamId         Identifier for the steam.
         */
        public SteamLaunchOption(int steamId)
        {
            this.steamId = steamId;
        }

        /// <summary>
        /// Gets the identifier of the steam.
        /// </summary>
        /// <value>
        /// The identifier of the steam.
        /// </value>
        public int SteamID
        {
            get
            {
                return this.steamId;
            }
        }

        /**
         * \brief   Executes this object
         */
        public void Execute()
        {
            var uri = string.Format(CultureInfo.InvariantCulture, @"steam://rungameid/{0}", this.SteamID);

            // The URI is passed to the shell, which hands it to the registered steam: protocol
            // handler.
            Process.Start(uri);
        }
    }
}
