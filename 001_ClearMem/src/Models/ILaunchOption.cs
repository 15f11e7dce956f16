namespace ClearMem.Models
{
    /**
     * \brief    What is started once a clean-up has finished.
     */

    public interface ILaunchOption
    {
        /**
         * \brief    Starts the program or game.
         */
        void Execute();
    }
}
