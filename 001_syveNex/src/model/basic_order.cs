/*
 * Holds one record as a flat set of public get/set properties, with no validation, methods or
 * links between the values. The only logic is the parameterless constructor, which seeds four
 * integer sizes. Every other string starts as null and every other int starts as 0 until a caller
 * assigns it. Because the class is marked serializable, the state behind every auto-property is
 * written and read back when the object goes through the runtime's formatter-based serialization.
 */
using System;

namespace model
{
    /// <summary>
    /// Formatter serialization records the hidden backing field behind each auto-property by a name
    /// derived from the property name. Renaming, removing or retyping a property can therefore stop
    /// older serialized copies from loading.
    /// </summary>
    [Serializable]
    public class basic_order
    {
        /// <summary>
        /// Nothing in this class assigns the id, so a freshly constructed instance reads 0 until a
        /// caller or loader sets it.
        /// </summary>
        public int order_id
        {
            get;
            set;
        }

        public string order_company
        {
            get;
            set;
        }

        /// <summary>
        /// Each k-prefixed string, such as this one, kmobile or ktel, is a separate property.
        /// Nothing here copies it from, or keeps it in step with, its unprefixed namesake, so code
        /// that updates one must update the other itself.
        /// </summary>
        public string korder_company
        {
            get;
            set;
        }

        public string order_url
        {
            get;
            set;
        }

        public string order_url_m
        {
            get;
            set;
        }

        public string order_user
        {
            get;
            set;
        }

        public string order_pass
        {
            get;
            set;
        }

        /// <summary>
        /// This flag is an int, not a bool, so any integer is accepted with no range check. The
        /// constructor leaves it at 0.
        /// </summary>
        public int is_lock
        {
            get;
            set;
        }

        public string title
        {
            get;
            set;
        }

        public string seotitle
        {
            get;
            set;
        }

        public string keywords
        {
            get;
            set;
        }

        public string description
        {
            get;
            set;
        }

        public string logoimage
        {
            get;
            set;
        }

        public string mlogoimage
        {
            get;
            set;
        }

        public string qrcode
        {
            get;
            set;
        }

        public string cnzzcode
        {
            get;
            set;
        }

        public string websitename
        {
            get;
            set;
        }

        public string icp
        {
            get;
            set;
        }

        public string place
        {
            get;
            set;
        }

        public string tel
        {
            get;
            set;
        }

        public string mobile
        {
            get;
            set;
        }

        public string tax
        {
            get;
            set;
        }

        public string address
        {
            get;
            set;
        }

        public string post
        {
            get;
            set;
        }

        public string email
        {
            get;
            set;
        }

        public string copyright
        {
            get;
            set;
        }

        public string cropshopurl
        {
            get;
            set;
        }

        public string tweibourl
        {
            get;
            set;
        }

        public string sweibourl
        {
            get;
            set;
        }

        public string freecall
        {
            get;
            set;
        }

        public string contrctqq
        {
            get;
            set;
        }

        public string watermark
        {
            get;
            set;
        }

        /// <summary>
        /// The constructor does not set this int, so it reads 0 on a new instance even though the
        /// constructor gives wmwidth and wmheight non-zero defaults.
        /// </summary>
        public int isusewm
        {
            get;
            set;
        }

        public string citylist
        {
            get;
            set;
        }

        public string citypinyin
        {
            get;
            set;
        }

        public string exterwrods
        {
            get;
            set;
        }

        public string imagesize
        {
            get;
            set;
        }

        public string homepageword
        {
            get;
            set;
        }

        public string contrctperson
        {
            get;
            set;
        }

        public string orderno
        {
            get;
            set;
        }

        public string attachsize
        {
            get;
            set;
        }

        /// <summary>
        /// The constructor starts this at 100, and wmheight also at 100, so a new instance holds a
        /// 100 by 100 size until changed. Neither value has a lower bound, so 0 or a negative
        /// number is stored as given.
        /// </summary>
        public int wmwidth
        {
            get;
            set;
        }

        public int wmheight
        {
            get;
            set;
        }

        public string mailname
        {
            get;
            set;
        }

        public string mailpwd
        {
            get;
            set;
        }

        public string mailservice
        {
            get;
            set;
        }

        public int wtposiation
        {
            get;
            set;
        }

        public int wtpellucidity
        {
            get;
            set;
        }

        public int wtquality
        {
            get;
            set;
        }

        /// <summary>
        /// The constructor starts swidth at 350 and sheight at 280, a 5:4 shape. Changing only one
        /// of them changes that shape, since nothing ties the two together.
        /// </summary>
        public int swidth
        {
            get;
            set;
        }

        public int sheight
        {
            get;
            set;
        }

        public string lnglat
        {
            get;
            set;
        }

        public int shape
        {
            get;
            set;
        }

        public string color
        {
            get;
            set;
        }

        public string kmobile
        {
            get;
            set;
        }

        public string ktax
        {
            get;
            set;
        }

        public string kaddress
        {
            get;
            set;
        }

        public string kpost
        {
            get;
            set;
        }

        public string kemail
        {
            get;
            set;
        }

        public string kcontrctqq
        {
            get;
            set;
        }

        public string kcropshopurl
        {
            get;
            set;
        }

        public string kicp
        {
            get;
            set;
        }

        public string kcopyright
        {
            get;
            set;
        }

        public string ktel
        {
            get;
            set;
        }

        public string kcontrctperson
        {
            get;
            set;
        }

        public string kfreecall
        {
            get;
            set;
        }

        /// <summary>
        /// This int is not set by the constructor, so it reads 0 on a new instance.
        /// </summary>
        public int dl_online
        {
            get;
            set;
        }

        public string mcolor
        {
            get;
            set;
        }

        /// <summary>
        /// This int is not set by the constructor, so it reads 0 on a new instance.
        /// </summary>
        public int order_agenuserid
        {
            get;
            set;
        }

        public string shifou
        {
            get;
            set;
        }

        public string logo
        {
            get;
            set;
        }

        public string mlogo
        {
            get;
            set;
        }

        public string erweima
        {
            get;
            set;
        }

        public string hotword
        {
            get;
            set;
        }

        public string year
        {
            get;
            set;
        }

        public string order_fwyear
        {
            get;
            set;
        }

        public string baiduapi
        {
            get;
            set;
        }

        public string mtemplate
        {
            get;
            set;
        }

        public string pctemplate
        {
            get;
            set;
        }

        /// <summary>
        /// Only these four sizes get non-default starting values. An object initializer runs after
        /// this constructor, so it overrides them: new basic_order { swidth = 500 } ends with
        /// swidth 500 while sheight stays 280.
        /// </summary>
        public basic_order()
        {
            wmwidth = 100;
            wmheight = 100;
            swidth = 350;
            sheight = 280;
        }
    }
}
