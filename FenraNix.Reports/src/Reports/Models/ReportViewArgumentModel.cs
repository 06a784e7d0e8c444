/*
 * Describes one argument of a report view: where its value comes from, its type name, whether it
 * is a collection and an optional default text. Validation resolves the type name against the
 * parent ReportUnitModel in a way chosen by ValueSource, and for plain types also checks that the
 * default text converts to that type.
 */
using FenraNix.Reports.Data;
using FenraNix.Reports.Design.Resources;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.Utils;

namespace FenraNix.Reports.Models
{
	public class ReportViewArgumentModel : InfoModel
	{
		private ReportViewArgumentSource _valueSource;
		[UILayout(0)]
		[UIGroup("Value")]
		public virtual ReportViewArgumentSource ValueSource
		{
			get => _valueSource;
			set => SetValue(ref _valueSource, value);
		}

		/// <summary>
		/// Starts as "string"; the setter trims input, and null stays null.
		/// </summary>
		private string _valueTypeName = "string";
		[UILayout(1)]
		[UIGroup("Value")]
		public virtual string ValueTypeName
		{
			get => _valueTypeName;
			set => SetValue(ref _valueTypeName, value?.Trim());
		}

		private bool _isCollection;
		[UILayout(2)]
		[UIGroup("Value")]
		public bool IsCollection
		{
			get => _isCollection;
			set => SetValue(ref _isCollection, value);
		}

		private string _defaultValue;
		/// <summary>
		/// UIAccess ties this field to ValueSource being Standard.
		/// </summary>
		[UILayout(3)]
		[UIAccess(nameof(ValueSource), ReportViewArgumentSource.Standard)]
		[UIGroup("Value")]
		[UIString(MaximumLength = 128)]
		public virtual string DefaultValue
		{
			get => _defaultValue;
			set => SetValue(ref _defaultValue, value?.Trim());
		}

		public override void Validate(DataStateBuilder stateBuilder)
		{
			base.Validate(stateBuilder);

			// Type checks run only when base validation raised no error.
			if (stateBuilder.StateType != DataStateType.Error)
			{
				var parentReport = GetParent<ReportUnitModel>();
				// An argument with no parent report gets no type checks at all.
				if (parentReport != null)
				{
					if (ValueSource == ReportViewArgumentSource.ReportView)
					{
						// For a view source, the name must match a view of the Source type in the
						// same report.
						var reportView = parentReport.GetView(ValueTypeName, ReportViewType.Source);
						if (reportView == null)
						{
							stateBuilder.Add(nameof(ValueTypeName), DataStateType.Error, ExceptionNames.TypeNotFoundException);
							return;
						}
					}
					else if (ValueSource == ReportViewArgumentSource.ReportDictionary)
					{
						if (!parentReport.HasDictionary(ValueTypeName))
						{
							stateBuilder.Add(nameof(ValueTypeName), DataStateType.Error, ExceptionNames.TypeNotFoundException);
							return;
						}
					}
					else
					{
						// Every other ValueSource, Standard included, resolves the name as a type
						// through the report.
						var valueType = parentReport.GetType(ValueTypeName);
						if (valueType == null)
						{
							stateBuilder.Add(nameof(ValueTypeName), DataStateType.Error, ExceptionNames.TypeNotFoundException);
							return;
						}

						// Null or empty defaults skip conversion; the converted value is
						// discarded, only success matters. Each failed type lookup above returns
						// after adding one error.
						if (!string.IsNullOrEmpty(DefaultValue))
						{
							if (!DataHelper.TryChangeType(DefaultValue, valueType, out _))
								stateBuilder.Add(nameof(DefaultValue), DataStateType.Error);
						}
					}
				}
			}
		}
	}
}
