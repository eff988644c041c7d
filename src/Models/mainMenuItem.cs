/*
 * Holds a menu entry's title, icon string and a Type value.
 */
using System;

namespace PelsaVo.Models
{
    public class MainMenuItem
    {
        public string Title { get; set; }
        public Type TargetType { get; set; }

        public string Icon { get; set; }
    }
}
