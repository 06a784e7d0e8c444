/*
 * Holds a section's tables and resolves a table's RelatedToID to the table with that ID in the
 * same list. A negative ID means no relation, while an ID with no match throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalledor.Services.Printing.AllarenDocuments
{
	/// <summary/>
	public class VpdSection
	{
		/// <summary/>
		public VpdTable GetRelatedTable(VpdTable table)
		{
			if (table.RelatedToID < 0) return null;
			var previousTable = Tables.FirstOrDefault(x => x.ID == table.RelatedToID);
			if (previousTable == null)
				throw new Exception("Can not find previous table for " + (table.Title ?? string.Empty) + ".");
			return previousTable;
		}

		/// <summary/>
		public List<VpdTable> Tables { get; } = new List<VpdTable>();
	}
}
