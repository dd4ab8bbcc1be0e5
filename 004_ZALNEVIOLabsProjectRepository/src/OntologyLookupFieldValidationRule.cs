/*
 * A WPF validation rule that accepts every value whose text differs from "23" and rejects that one
 * string.
 */
using System.Windows.Controls;
using System.Globalization;

namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature
{
	internal class OntologyLookupFieldValidationRule : ValidationRule
	{
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			if (value.ToString() != "23")
				return new ValidationResult(true, "good");
			return new ValidationResult(false, "not 42!");
		}
	}
}
