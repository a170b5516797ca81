/*
 * Serves region data for a cascading picker, read from wwwroot/json/area.json and parsed once per
 * controller instance. areaAjax picks a mode from the posted parameters: name resolves a region
 * name to its code, tree returns three full levels, and an empty id lists the children of the
 * parent code. Any other id returns the top level with the path down to that id expanded. Codes
 * nest by prefix, 2, 4, 6 and then 9 characters, and each level is reached by matching that length
 * of prefix. Exceptions are swallowed, so the reply is whatever list was built before the failure.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Welnonex.IO;

namespace WebSite.Controllers
{
    public class ajaxPublicController : Welnonex.XCoreController
    {

        #region 获取区域内容
        /// <summary>
        /// An instance field, so the parsed data lasts only as long as this controller object.
        /// </summary>
        private List<Area> cache_area ;
        public class Area
        {
            public string code { get; set; }
            public string name { get; set; }
            /// <summary>
            /// Defaults to empty, but a null in the JSON replaces it with null, which is why the
            /// traversals check children for null.
            /// </summary>
            private List<Area> _children = new List<Area>();
            public List<Area> children
            {
                get
                {
                    return _children;
                }
                set
                {
                    _children = value;
                }
            }
        }
        public List<Area> GetArea() {
            if (cache_area == null)
            {
                var data = FileEx.Read(PathTool.Map("wwwroot", "json", "area.json"));
                cache_area = JsonConvert.DeserializeObject<List<Area>>(data);
            }
            // ToList hands each caller a new top-level list, so reassigning or filtering it leaves
            // the cache intact. The Area objects themselves are shared.
            return cache_area.ToList();
        }
        public IActionResult areaAjax() {
            var json = new List<object>();
            try
            {
                var areas = GetArea();
                var areaid = PostRequest("id", "");
                var areaname = PostRequest("name", "");
                var areadepth = PostRequestInt("depth");
                if (!string.IsNullOrEmpty(areaname))
                {
                    // These generic zone names exist in many cities, so they are marked not full
                    // and later resolve only to a single candidate. 经济开发区 is normalised to its
                    // short form.
                    var isNameFull = true;
                    var parent = base.PostRequest("parent", "");
                    var matches = new Dictionary<string, string>();
                    var shortName = areaname;
                    // Names of two characters or fewer are searched as given. Otherwise one suffix
                    // is removed, with longer suffixes tested before the shorter ones they end
                    // with; for example 浙江省 becomes 浙江, and 自治区 is tried before 区.
                    if (areaname.Length > 2) {
                        if (areaname == "高新区" || areaname == "开发区" || areaname == "经开区" || areaname == "经济开发区")
                        {
                            isNameFull = false;
                            shortName = areaname.Replace("经济开发区", "经开区");
                        }
                        else if (areaname.EndsWith("特别行政区"))
                        {
                            shortName = areaname.Replace("特别行政区", "");
                        }
                        else if (areaname.EndsWith("自治区"))
                        {
                            shortName = areaname.Replace("自治区", "");
                        }
                        else if (areaname.EndsWith("自治县"))
                        {
                            shortName = areaname.Replace("自治县", "");
                        }
                        else if (areaname.EndsWith("自治旗"))
                        {
                            shortName = areaname.Replace("自治旗", "");
                        }
                        else if (areaname.EndsWith("特区"))
                        {
                            shortName = areaname.Replace("特区", "");
                        }
                        else if (areaname.EndsWith("林区"))
                        {
                            shortName = areaname.Replace("林区", "");
                        }
                        else if (areaname.EndsWith("省"))
                        {
                            shortName = areaname.Replace("省", "");
                        }
                        else if (areaname.EndsWith("市"))
                        {
                            shortName = areaname.Replace("市", "");
                        }
                        else if (areaname.EndsWith("区"))
                        {
                            shortName = areaname.Replace("区", "");
                        }
                        else if (areaname.EndsWith("县"))
                        {
                            shortName = areaname.Replace("县", "");
                        } 
                        else if (areaname.EndsWith("盟"))
                        {
                            shortName = areaname.Replace("盟", "");
                        }
                        else if (areaname.EndsWith("旗"))
                        {
                            shortName = areaname.Replace("旗", "");
                        }
                    }
                    // Searches the top three levels for names containing the short name, keyed by
                    // code. A code seen twice makes Dictionary.Add throw, and the outer catch
                    // turns that into an empty array reply.
                    foreach (var p in areas)
                    {
                        if (p.children != null)
                        {
                            foreach (var c in p.children)
                            {
                                if (c.children != null)
                                {
                                    foreach (var d in c.children.Where(o => o.name.Contains(shortName)))
                                    {
                                        matches.Add(d.code,d.name);
                                    }
                                }
                                if (c.name.Contains(shortName))
                                {
                                    matches.Add(c.code, c.name);
                                }
                            }
                        }
                        if (p.name.Contains(shortName))
                        {
                            matches.Add(p.code, p.name);
                        }
                    }
                    // A single match is accepted only under the parent prefix; an empty parent
                    // matches every code. A lone match outside the parent skips the multi-match
                    // branch and ends as not found.
                    if (matches.Count == 1 && matches.First().Key.StartsWith(parent))
                    {
                        return Json(new { success = true, message = "success", id = matches.First().Key, name = matches.First().Value });
                    }
                    else if (matches.Count > 1)
                    {
                        var item = new KeyValuePair<string, string>();
                        // Shorter codes, meaning higher levels, come first, and a non-empty parent
                        // keeps only codes under it.
                        var list = matches.OrderBy(o => o.Key.Length).ToArray();
                        if (!string.IsNullOrEmpty(parent))
                        {
                            list = list.Where(o => o.Key.StartsWith(parent)).ToArray();
                        }
                        if (isNameFull)
                        {
                            // The first candidate is the default, and any candidate whose name
                            // equals the request exactly replaces it. For example, 朝阳区 searches
                            // 朝阳; a 4-character city 朝阳市 is taken first, then the 6-character
                            // district 朝阳区 wins.
                            foreach (var ar in list)
                            {
                                if (string.IsNullOrEmpty(item.Key) || areaname == ar.Value)
                                {
                                    item = ar;
                                }
                            }
                        }
                        else if (list.Length == 1)
                        {
                            item = list.First();
                        }
                        if (!string.IsNullOrEmpty(item.Key))
                        {
                            return Json(new { success = true, message = "success", id = item.Key, name = item.Value });
                        }
                    }
                    return Json(new { success = false, message = "not found area" });
                }
                else if (base.PostRequest("tree", "") == "true")
                {
                    // Builds exactly three levels, with the third marked leaf. Codes below the
                    // third level are not sent.
                    foreach (var a in areas)
                    {
                        var _children = new List<object>();
                        if (a.children!=null)
                        {
                            foreach (var b in a.children)
                            {
                                var data = new List<object>();
                                if (b.children != null)
                                {
                                    foreach (var c in b.children)
                                    {
                                        data.Add(new { value = c.code, label = c.name, leaf = true });
                                    }
                                }
                                _children.Add(new { value = b.code, label = b.name, children = data, leaf = false });
                            }
                        }
                        json.Add(new { value = a.code, label = a.name, children = _children, leaf = false });
                    }
                }
                else if (string.IsNullOrEmpty(areaid))
                {
                    // The parent code picks how deep to descend. For example, parent "3301" goes
                    // to "33" and then lists the children of "3301", while an empty parent lists
                    // the top level. An unknown prefix yields null, and reading its children
                    // throws, which ends in an empty array.
                    areaid = base.PostRequest("parent", "");
                    if (areaid.Length >= 2) {
                        areas = areas.Where(o=>o.code==areaid.Substring(0,2)).FirstOrDefault().children;
                    }
                    if (areaid.Length >= 4)
                    {
                        areas = areas.Where(o => o.code == areaid.Substring(0, 4)).FirstOrDefault().children;
                    }
                    if (areaid.Length >= 6)
                    {
                        // Children of a 6-character code are listed only when depth is at least 4,
                        // and those of a 9-character code only when depth is at least 5. Otherwise
                        // an empty list is returned.
                        areas = areadepth >= 4 ? areas.Where(o => o.code == areaid.Substring(0, 6)).FirstOrDefault().children : new List<Area>();
                    }
                    if (areaid.Length >= 9 && areadepth >= 5)
                    {
                        areas = areadepth >= 5 ? areas.Where(o => o.code == areaid.Substring(0, 9)).FirstOrDefault().children : new List<Area>();
                    }
                    foreach (var a in areas)
                    {
                        json.Add(new { value = a.code, label = a.name, children = new List<Area>() });
                    }
                }
                else
                {
                    // Collects the chain of ancestors down to the requested code itself.
                    var hierarchy = new List<Area>();
                    if (areaid.Length >= 2)
                    {
                        var par = areas.Where(o => o.code == areaid.Substring(0, 2)).FirstOrDefault();
                        hierarchy.Add(par);
                         areas = par.children;
                    }
                    if (areaid.Length >= 4)
                    {
                        var par = areas.Where(o => o.code == areaid.Substring(0, 4)).FirstOrDefault();
                        hierarchy.Add(par);
                        areas = par.children;
                    }
                    if (areaid.Length >= 6)
                    {
                        var par= areas.Where(o => o.code == areaid.Substring(0, 6)).FirstOrDefault();
                        hierarchy.Add(par);
                        areas = par.children;
                    }
                    if (areaid.Length >= 9)
                    {
                        var par = areas.Where(o => o.code == areaid.Substring(0, 9)).FirstOrDefault();
                        hierarchy.Add(par);
                        areas = par.children;
                    }
                    // Walks upward from the parent of the requested code, listing each ancestor's
                    // children. Only the entry on the path carries the list built so far, and the
                    // others are sent unexpanded. For id "330106" the chain is 33, 3301, 330106:
                    // step one lists 3301's children with 330106 holding an empty list, and step
                    // two lists 33's children with 3301 holding that.
                    for (int i = 1; i < hierarchy.Count; i++)
                    {
                        var arr = new List<object>();
                        var _item = hierarchy[hierarchy.Count - i - 1];

                        var in_item = _item.children.Where(o => o.code == areaid).FirstOrDefault();

                        foreach (var a in _item.children)
                        {
                            if (a.code == areaid)
                            {
                                // leaf is true only when the entry on the path has no children of
                                // its own.
                                arr.Add(new { value = a.code, label = a.name, children = json, leaf= in_item.children.Count == 0 });
                            }
                            else {
                                arr.Add(new { value = a.code, label = a.name, children = new Array[] {}, leaf = false });
                            }
                        }

                        areaid = _item.code;
                        json = arr;
                    }
                    var areal = new List<object>();
                    // areas was narrowed during the descent, so the full top level is read again
                    // and the path's root is expanded under it.
                    foreach (var _item in GetArea())
                    {
                        if (_item.code == areaid)
                        {
                            areal.Add(new { value = _item.code, label = _item.name, children = json, leaf = false });
                        }
                        else {
                            areal.Add(new { value = _item.code, label = _item.name, children = new Array[] { }, leaf = false });
                        }
                    }
                    json = areal;
                }
            }
            catch
            {

            }

            try
            {
                // The name mode returns earlier, so only the list modes reach this header.
                Response.Headers.Append("Access-Control-Allow-Origin", "*");
            }
            catch
            {
            }
            return Json(json);
        }
        #endregion

    }
}
