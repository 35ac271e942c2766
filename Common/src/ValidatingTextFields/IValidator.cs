using System.Windows.Forms;

namespace ValidatingTextFields
{
	/// <summary>
	/// Interface to validators
	/// </summary>
	public interface IValidator
	{
		/// <summary>
		/// Get/set error message
		/// </summary>
		string ErrorMessage { get; set; }
		/// <summary>
		/// Validate data
		/// </summary>
		/// <param name="control">Control</param>
		/// <returns>Data is valid</returns>
		bool Validate(Control control);
	}
}
