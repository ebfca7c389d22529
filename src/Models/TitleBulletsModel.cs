/*
 * Keys bullet items by string; Bullets starts empty, never null, after construction.
 */
using System.Collections.Generic;

namespace welmetix.Models
{
    public class TitleBulletsModel
    {
        public Dictionary<string, BulletItem> Bullets { get; set; }
        public TitleBulletsModel()
        {
            Bullets = new Dictionary<string, BulletItem>();
        }
    }
}
