/*
 * Models a published form and its response counts. FormInfo wraps a status, a message and one
 * FormData, whose controls hold field definitions as Item entries with choice Options. Controls
 * and Item create their lists in their constructors, so an empty form has zero items and each item
 * has zero options rather than null. The field layout repeats ExamineItem and ExamineOption but
 * uses separate types.
 */
using System;
using System.Collections.Generic;

namespace SmartCampusModel
{
    public class FormInfo
    {
        public int status { get; set; }
        public object message { get; set; }
        public FormData data { get; set; }
    }

    public class FormData
    {
        public int formId { get; set; }
        public string title { get; set; }
        public DateTime beginTime { get; set; }
        public DateTime endTime { get; set; }
        public string itemData { get; set; }
        public string htmlData { get; set; }
        public int isRepeat { get; set; }
        public int isOpen { get; set; }
        public string userId { get; set; }
        public int teacherId { get; set; }
        public int state { get; set; }
        public DateTime inTime { get; set; }
        public DateTime publishTime { get; set; }
        /// <summary>
        /// validDate and validTime are strings kept beside the DateTime beginTime and endTime, and
        /// nothing here keeps the two in step.
        /// </summary>
        public string validDate { get; set; }
        public string validTime { get; set; }
        public string stateName { get; set; }
        public bool canStop { get; set; }
        public bool canStart { get; set; }
        public Controls controls { get; set; }
        /// <summary>
        /// Five independent counters; none is derived from another here, so their sums are not
        /// checked against sendAmount.
        /// </summary>
        public int sendAmount { get; set; }
        public int submitAmount { get; set; }
        public int sendSubmitAmount { get; set; }
        public int sendUnSubmitAmount { get; set; }
        public int unSendSubmitAmount { get; set; }
    }

    public class Controls
    {
        public List<Item> items { get; set; }

        public Controls()
        {
            items = new List<Item>();
        }
    }

    public class Item
    {
        public string id { get; set; }
        public int type { get; set; }
        public string title { get; set; }
        public string tips { get; set; }
        public string unit { get; set; }
        public string format { get; set; }
        public bool multiple { get; set; }
        public int minLength { get; set; }
        public int maxLength { get; set; }
        public bool required { get; set; }
        public string rule { get; set; }
        public int sort { get; set; }
        public string _default { get; set; }
        public int dataSource { get; set; }
        public List<Option> options { get; set; }
        /// <summary>
        /// Nested items stay untyped, so field definitions are typed only one level deep.
        /// </summary>
        public object[] items { get; set; }
        public string value { get; set; }

        public Item()
        {
            options = new List<Option>();
        }
    }

    public class Option
    {
        public string value { get; set; }
        public string text { get; set; }
        public int sort { get; set; }
    }
}
