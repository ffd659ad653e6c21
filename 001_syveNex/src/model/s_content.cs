/*
 * Holds one content record as a mutable, serializable set of fields. The constructor sets
 * listorder and hits to 99, status to 1 and add_time to the current local time. Every other member
 * keeps its type default until a caller sets it. Each public property reads and writes one private
 * backing field, with no validation, conversion or cross-field checks, so values pass through
 * exactly as assigned. No member depends on another, and no call order is needed beyond
 * construction.
 */
using System;
using System.Runtime.CompilerServices;
using System.Web;
namespace model
{
    /// <summary>
    /// [Serializable] lets field-based serializers persist the object. They copy the private
    /// backing fields below rather than the properties, so renaming a field changes the stored
    /// shape.
    /// </summary>
    [Serializable]
    public class s_content
    {
        /// <summary>
        /// Defaults here apply only when this constructor runs. A new object reads listorder 99,
        /// status 1, hits 99 and add_time at the moment of creation, while update_time stays
        /// DateTime.MinValue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public s_content()
        {
            this.listorder = 99;
            this.status = 1;
            // hits starts at 99, not 0, so a freshly built record already reports 99 before any
            // caller assigns it.
            this.hits = 99;
            // DateTime.Now stamps local time (Kind Local) once at construction and is never
            // refreshed here, so the value records creation, not the last change.
            this.add_time = DateTime.Now;
        }
        /// <summary>
        /// Integer fields without an initializer start at 0, so id, order_id, catid and modelid
        /// read 0 until assigned. Nothing here tells an unset id apart from an id of 0.
        /// </summary>
        private int _id;
        private int _order_id;
        private int _catid;
        private int _modelid;
        /// <summary>
        /// title, catname, description and content have no initializer, but like the fields given
        /// an explicit null they read as null until set. Callers must handle null rather than empty
        /// strings.
        /// </summary>
        private string _title;
        private string _yuantitle = null;
        private string _catname;
        private string _thumb = null;
        private string _seotitle = null;
        private string _keywords = null;
        private string _description;
        private int _listorder;
        private int _status;
        private int _hits;
        private DateTime _add_time;
        /// <summary>
        /// The constructor never sets _update_time, so it holds DateTime.MinValue until a caller
        /// assigns it.
        /// </summary>
        private DateTime _update_time;
        private string _author = null;
        /// <summary>
        /// Both decimal fields start at 0m. Nothing ties price to marketprice or rejects negative
        /// amounts.
        /// </summary>
        private decimal _marketprice;
        private decimal _price;
        private int _hot;
        private int _top;
        private int _neilian;
        private int _tuijian;
        private string _coreword = null;
        private string _tags = null;
        private string _longword = null;
        private string _preendword = null;
        private int _preendWordtype;
        private string _content;
        private string _zhaiyao = null;
        private string _moreid = null;
        /// <summary>
        /// The explicit 0 here equals the default an int field gets anyway.
        /// </summary>
        private int _kis = 0;
        private int _shape = 0;
        private string _photos = null;
        private string _fields = null;
        public int id
        {
            // NoInlining keeps each accessor a separate method call that the JIT will not fold
            // into its callers. Behaviour is unchanged; only call overhead differs.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._id;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Setters store the value as given, with no range check, so zero or negative ids
                // are accepted.
                this._id = value;
            }
        }
        public int order_id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._order_id;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._order_id = value;
            }
        }
        public int catid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._catid;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._catid = value;
            }
        }
        public int modelid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._modelid;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._modelid = value;
            }
        }
        public string title
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._title;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // No trimming, length limit or encoding happens on assignment, and title is
                // returned exactly as stored, including null.
                this._title = value;
            }
        }
        public string yuantitle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._yuantitle;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._yuantitle = value;
            }
        }
        public string catname
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._catname;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._catname = value;
            }
        }
        public string thumb
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._thumb;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._thumb = value;
            }
        }
        public string seotitle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._seotitle;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._seotitle = value;
            }
        }
        public string keywords
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._keywords;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._keywords = value;
            }
        }
        public string description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._description;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._description = value;
            }
        }
        /// <summary>
        /// Overwrites the constructor's 99, and any int, including a negative one, is kept.
        /// </summary>
        public int listorder
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._listorder;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._listorder = value;
            }
        }
        public int status
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // status reads 1 on a new object until a caller assigns another value.
                return this._status;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._status = value;
            }
        }
        public int hits
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._hits;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._hits = value;
            }
        }
        public DateTime add_time
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns the stored timestamp unchanged. If the setter was given a UTC or
                // unspecified value, that Kind is kept rather than converted to local time.
                return this._add_time;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._add_time = value;
            }
        }
        public DateTime update_time
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._update_time;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Assigning update_time does not touch add_time; the two timestamps are
                // independent.
                this._update_time = value;
            }
        }
        public string author
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._author;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._author = value;
            }
        }
        public decimal marketprice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._marketprice;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._marketprice = value;
            }
        }
        public decimal price
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._price;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._price = value;
            }
        }
        /// <summary>
        /// hot, top, neilian and tuijian are plain ints with no enforced range, so any value a
        /// caller assigns is kept.
        /// </summary>
        public int hot
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._hot;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._hot = value;
            }
        }
        public int top
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._top;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._top = value;
            }
        }
        public int neilian
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._neilian;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._neilian = value;
            }
        }
        public int tuijian
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._tuijian;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._tuijian = value;
            }
        }
        public string coreword
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._coreword;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._coreword = value;
            }
        }
        public string tags
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._tags;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._tags = value;
            }
        }
        public string longword
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._longword;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._longword = value;
            }
        }
        public string preendword
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._preendword;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._preendword = value;
            }
        }
        public int preendWordtype
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._preendWordtype;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // preendWordtype is stored apart from preendword, so changing one never updates or
                // clears the other.
                this._preendWordtype = value;
            }
        }
        public string content
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._content;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // content is kept verbatim. Nothing here encodes, decodes or trims markup, so any
                // escaping must happen where the value is read or written.
                this._content = value;
            }
        }
        /// <summary>
        /// Summary is the only property whose name differs from its backing field, _zhaiyao.
        /// Field-based serializers record it as _zhaiyao, while code that uses properties sees
        /// Summary.
        /// </summary>
        public string Summary
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._zhaiyao;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._zhaiyao = value;
            }
        }
        public string moreid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._moreid;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._moreid = value;
            }
        }
        /// <summary>
        /// kis and shape start at 0 through their explicit initializers and accept any int.
        /// </summary>
        public int kis
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._kis;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._kis = value;
            }
        }
        public int shape
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._shape;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._shape = value;
            }
        }
        /// <summary>
        /// photos and fields are single strings stored as given, and both read null until set. Any
        /// list or structure packed inside them is not parsed or checked here.
        /// </summary>
        public string photos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._photos;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._photos = value;
            }
        }
        public string fields
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._fields;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // This is the last of the pass-through setters. Adding a member means adding both
                // a backing field above and a property shaped like this one.
                this._fields = value;
            }
        }
    }
}
