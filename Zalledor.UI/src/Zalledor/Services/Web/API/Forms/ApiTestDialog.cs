using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zalledor.Logic;
using Zalledor.UI.Forms;

namespace Zalledor.Services.Web.API.Forms
{
    /// <summary>
    /// The API tester: calls an action of the program's API by its URL (ControllerService.Call)
    /// with the arguments given as a JSON array, each converted to the action's parameter type,
    /// and shows the answer as JSON, or the error.
    /// </summary>
    public class ApiTestDialog : ZalledorForm
    {
        private readonly TextBox m_url;
        private readonly TextBox m_arguments;
        private readonly TextBox m_answer;

        /// <summary>
        /// The developers' marker file (devrctrl.inst) lies beside the program.
        /// </summary>
        public bool DeveloperFeatures { get; }

        public ApiTestDialog(bool developerFeatures)
        {
            DeveloperFeatures = developerFeatures;
            Text = Zalledor.ResourcesClasses.Names.APITesting;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(600, 400);

            m_url = new TextBox { Location = new Point(12, 12), Width = 495, Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top };
            var send = new Button { Text = "Wyślij", Location = new Point(513, 10), Width = 75, Anchor = AnchorStyles.Right | AnchorStyles.Top };
            m_arguments = new TextBox { Text = "[]", Location = new Point(12, 40), Size = new Size(576, 80), Multiline = true, Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top };
            m_answer = new TextBox { Location = new Point(12, 128), Size = new Size(576, 260), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom };
            send.Click += (s, e) => Send();
            Controls.AddRange(new Control[] { m_url, send, m_arguments, m_answer });
            AcceptButton = send;
        }

        private void Send()
        {
            try
            {
                var parameters = ControllerService.GetAction(m_url.Text)?.GetParameters() ?? new ParameterInfo[0];
                var args = JArray.Parse(m_arguments.Text);
                var result = ControllerService.Call(m_url.Text, parameters.Select((x, i) => i < args.Count ? args[i].ToObject(x.ParameterType) : null).ToArray());
                m_answer.Text = JsonConvert.SerializeObject(result, Formatting.Indented);
            }
            catch (Exception ex)
            {
                m_answer.Text = ex.Message;
            }
        }
    }
}
