using System.Collections.Generic;
using System.Windows.Forms;
using CuttingDesigner.Controls;
using CuttingDesigner.Misc;
using TalvaVo;

namespace CuttingDesigner
{
    /// <summary>
    /// Delegaty dla wywolan call-back
    /// </summary>
    public delegate void UpdateProgressBarDelegate(object sender, CuttingDesignerProgressEventArgs e); //Postep obsługi DSK    
    /// <summary>
    /// Results come back through out parameters, so nothing is returned.
    /// </summary>
    public delegate void AsyncWriteCue(out int zup, out int iiia, out int zloz);
    public delegate void WriteCueEndDelegate(string s, int zup, int iiia, int zloz);
    public delegate int AsyncEtatInvoke();
    public delegate void AsyncEtatAllInvoke(out int oblig, out int firsts, out int gz);
    public delegate void EtatEndDelegate(string s, int counter);
    public delegate void EtatAllEndDelegate(string s, int oblig, int firsts, int gz);    
    public delegate void AddLayerCompletedDelegate(string s, string[] paths, bool forcePasZrebQuestion);
    /// <summary>
    /// Returns the paths and reports forcePasZrebQuestion through an out parameter, matching the
    /// arguments of AddLayerCompletedDelegate.
    /// </summary>
    public delegate string[] AsyncAddLayerInvoke(string[] path, bool forceOpQuestion, out bool forcePasZrebQuestion); //Wywolanie asynchroniczne dodawania warstwy
    public delegate void ProgressStepDelegate();
    /// <summary>
    /// Takes a step callback to advance progress and returns a string list of the type
    /// EndWizardDelegate takes as addLayerList.
    /// </summary>
    public delegate List<string> RunWizardDelegate(ProgressStepDelegate progressStepProc);
    public delegate void EndWizardDelegate(string msg, List<string> addLayerList);

    public delegate void FlashEventHandler(object sender, FlashEventArgs e); //Event dla klasy refreshBtn - informuje ze trzeba zamrugac butonem odswiez mape

    public delegate void RecountPasZreb();      //Delegat powodujacy przeliczenie statusu pasu zrebu w subareas. Po zmianie parametrow
}

namespace CuttingDesigner.Controls
{
    #region Autodelegaty

    /// <summary>
    /// Delegat WxButton.Add()
    /// </summary>
    public delegate int AddMethodDelegate(int idObject, int newStatus);
    #endregion
}

namespace TalvaVo.ForestMaps
{
    public delegate void ProgressMapDelegate();
}
