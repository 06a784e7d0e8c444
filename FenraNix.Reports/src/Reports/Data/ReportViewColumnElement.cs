using System;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// Represent part of the View column primitive.
    /// </summary>
    [Serializable]
    public sealed class ReportViewColumnElement
    {
        #region Properties

        /// <summary>
        /// Gets the column name.
        /// </summary>
        public string Name => Primitive.Name;

        /// <summary>
        /// Gets primitive.
        /// </summary>
        public ReportViewColumnPrimitive Primitive { get; }

        /// <summary>
        /// Gets primitive destination.
        /// </summary>
        public ReportViewColumnPrimitiveDestination Destination { get; }

        /// <summary>
        /// Gets a value indicating whether this primitive is a value container.
        /// </summary>
        public bool IsValueElement => Destination.HasFlag(ReportViewColumnPrimitiveDestination.Data);

        /// <summary>
        /// Gets a value indicating whether this primitive is a filter container.
        /// </summary>
        public bool IsFilterElement => Destination.HasFlag(ReportViewColumnPrimitiveDestination.Filter);

        /// <summary>
        /// Gets a value indicating whether this primitive is a order container.
        /// </summary>
        public bool IsOrderElement => Destination.HasFlag(ReportViewColumnPrimitiveDestination.OrderBy);

        #endregion

        #region Ctor

        /// <exception cref="ArgumentNullException"><paramref name="primitive"/> is null.</exception>
        public ReportViewColumnElement(ReportViewColumnPrimitive primitive) : this(primitive, ReportViewColumnPrimitiveDestination.All)
        {
        }

        /// <exception cref="ArgumentNullException"><paramref name="primitive"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="destination"/> is invalid.</exception>
        public ReportViewColumnElement(ReportViewColumnPrimitive primitive, ReportViewColumnPrimitiveDestination destination)
        {
            // The destination check below runs on the Is*Element properties, so Destination must
            // be set before it; the one-argument constructor passes All, which always passes.
            Guard.ArgumentNotNull(primitive, nameof(primitive));

            // A destination with none of the Data, Filter or OrderBy flags set, such as zero,
            // makes the constructor throw, so every element serves at least one role.
            Destination = destination;
            Primitive = primitive;

            if (!IsValueElement && !IsFilterElement && !IsOrderElement)
                throw new ArgumentException("Primitive destination is not defined.", nameof(destination));
        }

        #endregion
    }
}
