/*
 * Holds the stored fields of one category record as a mutable, serializable object with no
 * behaviour beyond storage. The constructor fills four fields with starting values, and every
 * other field keeps its language default until a caller sets it. Each property reads and writes
 * its private backing field directly, so values pass through unchanged.
 */
using System;

namespace model
{
    /// <summary>
    /// Allows runtime serializers to persist instances; each backing field is an int, string or
    /// DateTime, so the whole object graph serializes without extra types.
    /// </summary>
    [Serializable]
    public  class s_category { 

        /// <summary>
        /// After construction, pagesize is 12, listorder is 199 and typeappid is 1. The remaining
        /// ints are 0, the strings are null and update_time is DateTime.MinValue.
        /// </summary>
        public s_category()
	    {
			#region Model
			this._pagesize=12;
			this._listorder=199;
			this._typeappid=1;
			// Records the local clock time when the object is built, not when it is later stored,
			// so a caller that needs a different value has to assign add_time afterwards.
			this._add_time=System.DateTime.Now;
			#endregion
		}
		/// <summary>
		/// Like every property below, this is a plain pass-through with no validation, so negative
		/// numbers, zero and null strings are all accepted as given.
		/// </summary>
		public int id
		{
			set{ _id=value;}
			get{return _id;}
		}		
		public int order_id
		{
			set{ _order_id=value;}
			get{return _order_id;}
		}		
		public int typeid
		{
			set{ _typeid=value;}
			get{return _typeid;}
		}		
		public int modelid
		{
			set{ _modelid=value;}
			get{return _modelid;}
		}		
		public int parentid
		{
			set{ _parentid=value;}
			get{return _parentid;}
		}		
		public string catname
		{
			set{ _catname=value;}
			get{return _catname;}
		}		
		public string title
		{
			set{ _title=value;}
			get{return _title;}
		}		
		public string enname
		{
			set{ _enname=value;}
			get{return _enname;}
		}		
		public string image
		{
			set{ _image=value;}
			get{return _image;}
		}		
		public string simage
		{
			set{ _simage=value;}
			get{return _simage;}
		}		
		public string content
		{
			set{ _content=value;}
			get{return _content;}
		}		
		public string seo_title
		{
			set{ _seo_title=value;}
			get{return _seo_title;}
		}		
		public string seo_keywords
		{
			set{ _seo_keywords=value;}
			get{return _seo_keywords;}
		}		
		public string seo_description
		{
			set{ _seo_description=value;}
			get{return _seo_description;}
		}		
		public string catdir
		{
			set{ _catdir=value;}
			get{return _catdir;}
		}		
		public string http
		{
			set{ _http=value;}
			get{return _http;}
		}		
		public string list_tpl
		{
			set{ _list_tpl=value;}
			get{return _list_tpl;}
		}		
		public string show_tpl
		{
			set{ _show_tpl=value;}
			get{return _show_tpl;}
		}		
		public string page_tpl
		{
			set{ _page_tpl=value;}
			get{return _page_tpl;}
		}		
		/// <summary>
		/// Starts at 12 from the constructor, and the setter replaces that value without any range
		/// check.
		/// </summary>
		public int pagesize
		{
			set{ _pagesize=value;}
			get{return _pagesize;}
		}		
		public string url
		{
			set{ _url=value;}
			get{return _url;}
		}		
		public int listorder
		{
			set{ _listorder=value;}
			get{return _listorder;}
		}		
		public int mobile
		{
			set{ _mobile=value;}
			get{return _mobile;}
		}		
		public int weixin
		{
			set{ _weixin=value;}
			get{return _weixin;}
		}		
		public int top
		{
			set{ _top=value;}
			get{return _top;}
		}		
		public int bottom
		{
			set{ _bottom=value;}
			get{return _bottom;}
		}		
		public int app
		{
			set{ _app=value;}
			get{return _app;}
		}		
		public int typeappid
		{
			set{ _typeappid=value;}
			get{return _typeappid;}
		}		
		public string appbg
		{
			set{ _appbg=value;}
			get{return _appbg;}
		}		
		public string appicon
		{
			set{ _appicon=value;}
			get{return _appicon;}
		}		
		/// <summary>
		/// Assigning this overwrites the construction-time value set in the constructor.
		/// </summary>
		public System.DateTime add_time
		{
			set{ _add_time=value;}
			get{return _add_time;}
		}		
		/// <summary>
		/// Not set by the constructor, so it reads as DateTime.MinValue until assigned.
		/// </summary>
		public System.DateTime update_time
		{
			set{ _update_time=value;}
			get{return _update_time;}
		}		
		public int shape
		{
			set{ _shape=value;}
			get{return _shape;}
		}		
		#region Model
		/// <summary>
		/// The backing fields carry the object's whole state. Fields not named in the constructor
		/// start from CLR defaults.
		/// </summary>
		private int _id;
		private int _order_id;
		private int _typeid;
		private int _modelid;
		private int _parentid;
		private string _catname;
		private string _title;
		private string _enname;
		private string _image;
		private string _simage;
		private string _content;
		private string _seo_title;
		private string _seo_keywords;
		private string _seo_description;
		private string _catdir;
		private string _http;
		private string _list_tpl;
		private string _show_tpl;
		private string _page_tpl;
		private int _pagesize;
		private string _url;
		private int _listorder;
		private int _mobile;
		private int _weixin;
		private int _top;
		private int _bottom;
		private int _app;
		private int _typeappid;
		private string _appbg;
		private string _appicon;
		private System.DateTime _add_time;
		private System.DateTime _update_time;
		private int _shape;
		#endregion Model

	}
}
