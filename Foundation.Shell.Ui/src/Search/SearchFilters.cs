/*
 * Option sets for filtering search by date range, file kind and size band.
 */
namespace Foundation.Shell.Ui.Search;

public enum SearchDateRange { Any, PastDay, PastWeek, PastMonth, PastYear }
public enum SearchKind { All, Documents, Images, AudioVideo, Code, Archives, Other }
public enum SearchSizeBand { Any, Small, Medium, Large }
