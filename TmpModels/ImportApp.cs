/*
 * Plain property bag for one app: name, host, token, an int https flag and sort order, plus lists
 * of Models enums, labels, menus, settings and authorities.
 */
using System.Collections.Generic;

namespace TmpModels
{
    using Models;

    public class ImportApp
    {
        public string app { set; get; }
        public string name { set; get; }
        public string host { set; get; }
        public string token { set; get; }
        public int https { set; get; }
        public int sort { set; get; }
        public List<Enum> appenums { set; get; }
        public List<Label> applabel { set; get; }
        public List<AppMenu> appmenus { set; get; }
        public List<Setting> settings { set; get; }
        public List<Authority> authoritys { set; get; }
    }
}
