/*
 * Holds one consumption record with its description, time, user, fee, trade number and type, all
 * kept as the strings supplied.
 */
namespace welmetix.Models
{
    public class RecordsOfConsumptionModle
    {
        public string description { get; set; }
        public string time { get; set; }
        public string userid { get; set; }
        public string fee { get; set; }
        public string tradeno { get; set; }
        public string type { get; set; }
        /// <summary>
        /// Takes positional strings only, so swapping fee and time still compiles; callers must
        /// keep the declared order.
        /// </summary>
        public RecordsOfConsumptionModle(string description, string time, string userid, string fee, string tradeno, string type)
        {
            this.description = description;
            this.time = time;
            this.userid = userid;
            this.fee = fee;
            this.tradeno = tradeno;
            this.type = type;
        }
    }
}
