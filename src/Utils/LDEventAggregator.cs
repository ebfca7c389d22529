/*
 * Holds a single static value, TemplateContent, whose setter raises
 * propertyChangedHandler_templateContent with the new value. One part of the code publishes by
 * assigning it, and others subscribe to the event. Every assignment raises the event, even when
 * the value is unchanged.
 */
namespace welmetix.Utils
{
    /// <summary>
    /// 事件订阅发布
    /// </summary>
    public class LDEventAggregator
    {


        public delegate void PropertyChangedEventHandler(object e);

        public static event PropertyChangedEventHandler propertyChangedHandler_templateContent;

        private static object templateContent;

        //类型
        public static object TemplateContent
        {
            get
            {
                return templateContent;
            }
            set
            {
                templateContent = value;
                propertyChangedHandler_templateContent?.Invoke(templateContent);
            }
        }
    }
}
