/*
 * Turns a property's stored expression, a serialized ExpressionModel holding an optional view name
 * and SQL query, into a report-source accessor and into design-time editors for that expression.
 * CreateAccessors parses the expression and checks it. Properties whose type has no item model
 * need a view name, and item-model properties need a query. It then installs a cached getter that
 * builds a ReportSource. Both designer view models edit one shared parsed model and write it back
 * to the owner's Expression after every real change, so the expression text is the only persisted
 * state.
 */
using System;
using FenraNix.Reports.Data;
using FenraNix.Sql;
using FenraNix.UI;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.Design;
using FenraNix.UI.Design.Sources;
using FenraNix.UI.Platform;
using FenraNix.Utils;
using DesignViewModel = FenraNix.UI.Design.DesignViewModel;

namespace FenraNix.Reports.Design;

class DesignPropertyReportSource : DesignPropertySource
{
    #region Properties

    public override bool IsReadOnly => true;

    #endregion

    #region Methods

    #region ISourceDesignerProvider

    /// <summary>
    /// An empty expression or any parse failure yields an empty model instead of an exception, so
    /// callers never get null here.
    /// </summary>
    static ExpressionModel ToModel(string expression)
    {
        if (!string.IsNullOrEmpty(expression))
        {
            try
            {
                return ModelManager.FromString<ExpressionModel>(expression);
            }
            catch { }
        }

        return new ExpressionModel();
    }
    static string ToJson(ExpressionModel model)
    {
        // Returns null when both fields are empty, so clearing the view name and the query clears
        // the expression rather than storing an empty model.
        return !string.IsNullOrEmpty(model.ViewName) || !string.IsNullOrEmpty(model.Query)
            ? ModelManager.ToString(model)
            : null;
    }

    class SourceDesignerViewModelBase
    {
        IDesignPropertySourceBuilderContext Owner { get; }
        ExpressionModel _model;
        /// <summary>
        /// Holds the expression text that _model was parsed from, and lets the Model getter tell
        /// when the owner's text has moved on.
        /// </summary>
        string _modelFor;
        protected ExpressionModel Model
        {
            get
            {
                // Reparses only when the owner's expression differs from the last parsed text.
                // After MoveToExpression writes new text, the next read reparses that text.
                if (this._modelFor != this.Owner.Expression)
                {
                    this._modelFor = this.Owner.Expression;
                    this._model = ToModel(this._modelFor);
                }

                return this._model ??= new ExpressionModel();
            }
        }

        /// <summary>
        /// A view name applies only when the property type has no item model name; item-model
        /// sources are defined by the query alone.
        /// </summary>
        public bool CanUseViewName => this.Owner.TypeInfo?.ItemModelName == null;

        [UILayout(139)]
        [UIString]
        public virtual string Query
        {
            get => this.Model.Query;
            set
            {
                // Trimming and mapping empty to null makes "", "  " and null all mean no query, so
                // none of them counts as a change.
                value = value?.Trim();
                if (string.IsNullOrEmpty(value))
                    value = null;

                if (this.Model.Query != value)
                {
                    this.Model.Query = value;
                    MoveToExpression();
                }
            }
        }

        public SourceDesignerViewModelBase(IDesignPropertySourceBuilderContext owner)
        {
            this.Owner = owner;
        }

        protected void MoveToExpression()
        {
            // Clears any view name left over for item-model properties so it is not serialized
            // into the expression.
            if (!this.CanUseViewName)
                this.Model.ViewName = null;

            this.Owner.Expression = ToJson(this.Model);
        }
    }
    class SourceDesignerViewModel : SourceDesignerViewModelBase
    {
        [UILayout(0, 0)]
        [UIString]
        public string ViewName
        {
            get => this.Model.ViewName;
            set
            {
                value = value?.Trim();
                if (string.IsNullOrEmpty(value))
                    value = null;

                if (this.Model.ViewName != value)
                {
                    this.Model.ViewName = value;
                    MoveToExpression();
                }
            }
        }
        public bool ViewNameCanRead => this.CanUseViewName;

        public SourceDesignerViewModel(IDesignPropertySourceBuilderContext owner) : base(owner)
        {
        }
    }
    /// <summary>
    /// Editor-mode variant that overrides Query only to give it a multi-line, SQL-highlighted,
    /// expanding and borderless layout. Its storage and write-back stay in the base class.
    /// </summary>
    class FullSourceDesignerViewModel : SourceDesignerViewModelBase
    {
        [UILayout(197, RowSizeMode = SizeMode.Expand)]
        [UILabel(false)]
        [UIControlSetting("ShowBorder", false)]
        [UIString(UIStringType.MultiLine, CodeSyntax = "sql")]
        public override string Query
        {
            get => base.Query;
            set => base.Query = value;
        }

        public FullSourceDesignerViewModel(IDesignPropertySourceBuilderContext owner) : base(owner)
        {
        }
    }

    public override bool CreateAccessors(IDesignPropertyAccessorBuilderContext context)
    {
        var model = ToModel(context.Expression);
        var query = model.Query;
        var viewName = model.ViewName;
        var itemModelName = context.TypeInfo.ItemModelName;
        var isItemModel = itemModelName != null;

        // The two checks cover the missing-field cases. A plain type with no view name fails, and
        // an item-model type with no query fails. Each adds an error state and installs no getter.
        if (!isItemModel && string.IsNullOrEmpty(viewName))
        {
            context.StateBuilder.Add(DataStateType.Error, $"Property '{context.PropertyName}' with type '{context.TypeInfo}' requires view name to create report.");
            return false;
        }
        if (isItemModel && string.IsNullOrEmpty(query))
        {
            context.StateBuilder.Add(DataStateType.Error, $"Property '{context.PropertyName}' with type '{context.TypeInfo}' requires query to create report.");
            return false;
        }

        // With a view name and no query, the source is just the view, and macro parsing is
        // skipped.
        if (!isItemModel && string.IsNullOrEmpty(query))
        {
            context.Getter = UseCache(context, _ => new ReportSource(viewName));
            return true;
        }

        var macroData = ParseMacroExpression(context, query);
        // A null result from ParseMacroExpression means no getter is installed and the property
        // gets no accessor.
        if (!macroData.HasValue)
            return false;
        var (queryFormat, arguments) = macroData.Value;

        if (isItemModel)
        {
            // Each evaluation builds a model context and columns from the item model's type
            // descriptor. It then formats the query with the current argument values and creates a
            // query-backed model source in the global unit.
            context.Getter = UseCacheWithArguments(context, arguments, (c, args) =>
            {
                var itemContext = c.Context.CreateModelContext(itemModelName);
                var unit = ReportUnit.GlobalUnit;
                var modelType = typeof(DesignViewModel);
                var modelColumns = UIPlatform.Current.TypeColumnDescriptorProvider.CreateFromItemDescriptor(itemContext.TypeDescriptor);
                var q = FormatQuery(queryFormat, args);
                return ReportSource.CreateFormQueryModel(unit, modelType, modelColumns, () => new DesignViewModel(new DesignViewModelData(itemContext)), q);
            });
        }
        else
        {
            context.Getter = UseCacheWithArguments(context, arguments, (c, args) =>
            {
                var q = FormatQuery(queryFormat, args);
                return ReportSource.CreateFormQuery(viewName, q);
            });
        }

        return true;
    }
    public override object CreateDesignViewModel(IDesignPropertySourceBuilderContext context, bool editorMode)
    {
        // editorMode false gives the inline view model with the view name and query. True gives
        // the full editor, which shows only the query.
        return !editorMode
            ? new SourceDesignerViewModel(context)
            : new FullSourceDesignerViewModel(context);
    }

    #endregion

    /// <summary>
    /// With no arguments the query text is returned unchanged. Otherwise the argument values are
    /// written into the SQL text itself through DB.Query's escape-string rendering, not passed as
    /// parameters.
    /// </summary>
    internal static string FormatQuery(string q, object[] args)
    {
        return args.Length == 0
            ? q
            : new DB.Query(q, args).GetUnsafeEscapeString(SqlQueryResolver.DefaultToStringResolver);
    }

    #endregion

    sealed class ExpressionModel
    {
        public string ViewName { get; set; }
        public string Query { get; set; }
    }
}
