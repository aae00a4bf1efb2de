// Stand-in for the iStylePDF ActiveX reader (its AxHost wrapper AxiStylePDF.AxSPApplication), which
// can't be had here: a control that loads its COM add-ins, the controls with a ProgId among the
// classes of the assemblies loaded (the iWebPDF add-in stand-in, which the program compiles), and
// shows them. An add-in's tool click (its ToolClick event, with the tool's index) reaches the
// host's users as OnToolsClick.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxiStylePDF
{
    public class _ISPApplicationEvents_OnToolsClickEvent
    {
        public int nIndex;
        public _ISPApplicationEvents_OnToolsClickEvent(int nIndex) { this.nIndex = nIndex; }
    }

    public delegate void _ISPApplicationEvents_OnToolsClickEventHandler(object sender, _ISPApplicationEvents_OnToolsClickEvent e);

    public class COMAddIn
    {
        public COMAddIn(string progId, object addIn)
        {
            ProgId = progId;
            Object = addIn;
        }

        public string ProgId { get; }
        public object Object { get; }
    }

    public class AxSPApplication : UserControl, ISupportInitialize
    {
        private List<COMAddIn> addIns;

        /// <summary>The ActiveX's saved state: none is needed.</summary>
        public AxHost.State OcxState { get; set; }

        public event _ISPApplicationEvents_OnToolsClickEventHandler OnToolsClick;

        /// <summary>The add-ins, loaded the first time they are asked for.</summary>
        public IList<COMAddIn> COMAddins => addIns ?? (addIns = Load());

        private List<COMAddIn> Load()
        {
            var loaded = new List<COMAddIn>();
            foreach (Type type in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(Types))
            {
                ProgIdAttribute progId = type.GetCustomAttribute<ProgIdAttribute>();
                if (progId == null || type.IsAbstract || !typeof(Control).IsAssignableFrom(type))
                    continue;
                var addIn = (Control)Activator.CreateInstance(type);
                addIn.Dock = DockStyle.Fill;
                Controls.Add(addIn);
                type.GetEvent("ToolClick")?.AddEventHandler(addIn, new Action<int>(index => OnToolsClick?.Invoke(this, new _ISPApplicationEvents_OnToolsClickEvent(index))));
                loaded.Add(new COMAddIn(progId.Value, addIn));
            }
            return loaded;
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (Exception)
            {
                return Enumerable.Empty<Type>();
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
