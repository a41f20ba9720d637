// Stand-in for the maker's skin engine (a renderer, not rebuilt here): it keeps what it is
// given and changes no drawing.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Sunisoft.IrisSkin
{
    public class SkinEngine : Component
    {
        private readonly List<ContextMenuStrip> contextMenuStrips = new List<ContextMenuStrip>();

        public SkinEngine() { }

        public SkinEngine(Component owner) { }

        public string SkinFile { get; set; }
        public bool SkinDialogs { get; set; }
        public string SerialNumber { get; set; }

        public void AddContextMenuStrip(ContextMenuStrip menu)
        {
            contextMenuStrips.Add(menu);
        }
    }
}
