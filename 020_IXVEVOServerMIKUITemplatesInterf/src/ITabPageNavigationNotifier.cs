namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    /// <summary>
    /// Interface to notify TabPageNavigation actions being taken. This interface needs to be implemented
    /// by all Tab pages that is added to a Tabbed Plugin
    /// </summary>
    public interface ITabPageNavigationNotifier
    {
        /// <summary>
        /// Called before navigation starts for the current page
        /// </summary>
        /// <param name="currentTabPageName">The current Tab Page Name</param>
        /// <returns>
        /// Returns true if the current page is to be navigated, false otherwise
        /// </returns>
        bool PreInitialise(string currentTabPageName);

        /// <summary>
        /// Called after navigation starts for the current page
        /// </summary>
        /// <param name="tabPageName">Current Tab Page Name</param>
        /// <param name="message">To indicate any error and hinder navigation</param>
        /// <returns>
        /// True if current page is to be navigated after "Next" or "Finish"
        /// was hit. False otherwise
        /// </returns>
        bool PostValidate(string tabPageName, out string message);

        /// <summary>
        /// Function to indicate PreSavePolicyCheck. To be implemented by Tab pages that needs it.
        /// </summary>
        /// <param name="errorMessage">return error message to be filled in.</param>
        /// <returns>
        /// Return value is a derived variable out of overall error from the page. This value would 
        /// indicate to the outer system if save policy is acceptable or not.
        /// </returns>
        bool PreSavePolicyCheck(out string errorMessage);        
    }
}
