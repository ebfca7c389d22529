/*
 * Holds one saved presentation record: ids, times, file and json locations, cover links, status
 * flags and its name. Only the name notifies bindings: PptName stores it, and pptName raises
 * PropertyChanged under "pptName" when it changes. Renaming through pptName therefore refreshes
 * the UI, while every other field is a plain string whose later edits stay invisible to bound
 * controls.
 */
using System.ComponentModel;

namespace welmetix.Models
{
    public class WorksModel: INotifyPropertyChanged
{
        public string id { get; set; }
        public string userId { get; set; }
        public string traceId { get; set; }
        public string templateId { get; set; }
        public string taskId { get; set; }
        public string createTime { get; set; }
        public string updateTime { get; set; }
        public string fileUrl { get; set; }
        public string jsonFileUrl { get; set; }
        public string coverLink { get; set; }
        public string status { get; set; }
        public string delFlag { get; set; }
        public string outlineId { get; set; }
        /// <summary>
        /// Backing storage for the name; assigning it directly skips notification.
        /// </summary>
        public string PptName { get; set; }
    

        public string pptName
        {
            get
            {
                return PptName;
            }
            set
            {
                // Assigning the same name again raises nothing.
                if (PptName != value)
                {
                    PptName = value;
                    OnPropertyChanged("pptName");
                }
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// These fields, declared after the event, belong to the same record and are filled by the
        /// constructor like the ones above.
        /// </summary>
        public string filePath { get; set; }
        public string fileName { get; set; }
        public string jsonFilePath { get; set; }
        public string ossUrl { get; set; }
        public string type { get; set; }
        public string newCoverLink { get; set; }
        public string appid { get; set; }
        public string mainIdea { get; set; }
        public string cover { get; set; }
        public string prefixUrl { get; set; }

        /// <summary>
        /// Takes twenty-four positional strings that share one type, so any swapped pair compiles
        /// and only shows up as wrong data; callers must match the declared order exactly.
        /// </summary>
        public WorksModel(string id,string userId, string traceId, string templateId, string taskId, string createTime, string updateTime, string fileUrl, string jsonFileUrl, string coverLink, string status, string delFlag, string outlineId,  string pptName,
            string filePath, string fileName, string jsonFilePath, string ossUrl, string type, string newCoverLink, string appid, string mainIdea, string cover,  string prefixUrl)
        {
            this.id = id;
            this.userId = userId;
            this.traceId = traceId;
            this.templateId = templateId;
            this.taskId = taskId;
            this.createTime = createTime;
            this.updateTime = updateTime;
            this.fileUrl = fileUrl;
            this.jsonFileUrl = jsonFileUrl;
            this.coverLink = coverLink;
            this.status = status;
            this.delFlag = delFlag;
            this.outlineId = outlineId;
            // The wrapper already writes PptName, so both assignments leave the same value; with
            // no handler attached yet, no event reaches anyone.
            this.pptName = pptName;
            this.PptName = pptName;
            this.filePath = filePath;
            this.fileName = fileName;
            this.jsonFilePath = jsonFilePath;
            this.ossUrl = ossUrl;
            this.type = type;
            this.newCoverLink = newCoverLink;
            this.appid = appid;
            this.mainIdea = mainIdea;
            this.cover = cover;
            this.prefixUrl = prefixUrl;
        }


    }
}
