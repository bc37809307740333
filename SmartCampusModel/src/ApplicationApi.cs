/*
 * Plain data classes shaped after a response that lists application modules. AppCenter wraps a
 * status code, an untyped message and a list of AppData entries, and each AppData holds a second
 * level of Child_app entries. The types carry no logic. Both container classes create their lists
 * in their constructors, so a freshly built object has empty, non-null collections until something
 * assigns over them.
 */
using System;
using System.Collections.Generic;

namespace SmartCampusModel
{
    public class AppCenter
    {
        public int status { get; set; }
        public object message { get; set; }
        public List<AppData> data { get; set; }

        /// <summary>
        /// Sets data to an empty list so callers can enumerate it before any response fills it;
        /// assigning null later replaces that list.
        /// </summary>
        public AppCenter()
        {
            data = new List<AppData>();
        }
    }

    public class AppData
    {
        public int hadRole { get; set; }
        public int hadDataRole { get; set; }
        public int msgCount { get; set; }
        /// <summary>
        /// Second level of the module tree, and the only typed one, because Child_app.children
        /// below it is a plain object.
        /// </summary>
        public List<Child_app> children { get; set; }
        public object parent { get; set; }
        public int moduleId { get; set; }
        public int modulePid { get; set; }
        public string moduleName { get; set; }
        public string alias { get; set; }
        public int orderId { get; set; }
        public int typeId { get; set; }
        public int state { get; set; }
        public string moduleUrl { get; set; }
        public DateTime inTime { get; set; }
        public int target { get; set; }
        public string icoUrl { get; set; }
        public string icoFont { get; set; }
        public int showMyClass { get; set; }
        public int showMyApp { get; set; }
        public int showAppCenter { get; set; }
        public int isSendDynamic { get; set; }
        public int isSelfAuth { get; set; }

        /// <summary>
        /// Creates an empty children list, the same way AppCenter creates data, so a module with no
        /// sub-modules has a zero-length list rather than null.
        /// </summary>
        public AppData()
        {
            children = new List<Child_app>();
        }
    }

    public class Child_app
    {
        public int hadRole { get; set; }
        public int hadDataRole { get; set; }
        public int msgCount { get; set; }
        /// <summary>
        /// Typed as object, so any deeper modules are kept only as untyped values and need a cast
        /// or re-parse to use.
        /// </summary>
        public object children { get; set; }
        public object parent { get; set; }
        public int moduleId { get; set; }
        public int modulePid { get; set; }
        public string moduleName { get; set; }
        public string alias { get; set; }
        public int orderId { get; set; }
        public int typeId { get; set; }
        public int state { get; set; }
        public string moduleUrl { get; set; }
        public DateTime inTime { get; set; }
        public int target { get; set; }
        public string icoUrl { get; set; }
        public string icoFont { get; set; }
        public int showMyClass { get; set; }
        public int showMyApp { get; set; }
        public int showAppCenter { get; set; }
        public int isSendDynamic { get; set; }
        public int isSelfAuth { get; set; }
    }
}
