/*
 * Carries one mail job; AddEmailTask writes each property to the EmailTask column of the same
 * name, and a null property as NULL.
 */
namespace GALDALIA.PFEPBusinessServices.CommonServices.Model.Data
{
    /// <summary>
    /// 邮件任务
    /// </summary>
    public class Emailer
    {
        public string Operator { get; set; }
        public string MailTo { get; set; }
        public string MailCc { get; set; }
        public string MailBcc { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }
}
