/*
 * Holds the string keys under which sort, search, paging, row-range, condition and document-name
 * values are stored and looked up in a shared data context; it has only constants and no instance
 * state.
 */
namespace Cyvaro.FrameWork
{
	public struct DataContextKey
	{
        
		public const string SortExpr			= "SortCondition";
		public const string SortDirection		= "SortDirection";
		public const string SearchExpr			= "SearchCondition";
        public const string PageSize            = "PageSize";
        public const string CurrentPageIndex    = "CurrentPageIndex";
        public const string StartRowIndex       = "StartRowIndex";
        public const string EndRowIndex         = "EndRowIndex";
        public const string StrCondition		= "StrCondition";
		public const string DocumentName		= "DocumentName";

	}

    
}
