namespace EvlaLia.Windows.Common
{
    /// <summary>
    /// Interface for a closing form.
    /// </summary>
    public interface IFormClosing
    {
        /// <summary>
        /// Gets or sets if the form is closing.
        /// </summary>
        bool IsFormClosing { get; set; }
    }
}
