/*
 * Holds one error-log row as plain settable properties: a number, date and time as strings, and
 * event, status, contents and detail text, with no checks of its own.
 */
namespace FENTADOR
{
    public class ErrorLogData
    {
        public int No
        {
            get; set;
        }
        public string Date
        {
            get; set;
        }

        public string Time
        {
            get; set;
        }
        public string Event
        {
            get; set;
        }
        public string Status
        {
            get; set;
        }

        public string Contents
        {
            get;set;
        }

        public string Detail
        {
            get;set;
        }
    }
}
