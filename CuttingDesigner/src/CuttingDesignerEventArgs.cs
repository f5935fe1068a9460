using System;
using System.Collections.Generic;

namespace CuttingDesigner
{
    /// <summary>
    /// Postęp operacji: krok 0 rozpoczyna (zakres Min..Max, tekst Info), krok równy Max kończy
    /// </summary>
    public class CuttingDesignerProgressEventArgs : EventArgs
    {
        public CuttingDesignerProgressEventArgs()
        {
        }

        public CuttingDesignerProgressEventArgs(int step, int min, int max, string info)
        {
            Step = step;
            Min = min;
            Max = max;
            Info = info;
        }

        public int Step { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }
        public string Info { get; set; }
    }

    /// <summary>
    /// Warstwy do wczytania na mapę (null - brak warstw do wczytania)
    /// </summary>
    public class CuttingDesignerForceAddLayerEventArgs : EventArgs
    {
        public List<string> Path { get; set; }
        public bool Auto { get; set; }
    }

    /// <summary>
    /// Zmiana statusu obiektu warstwy (NewStatus -1 - bez zmiany statusu)
    /// </summary>
    public class CuttingDesignerChangeStatusEventArgs : EventArgs
    {
        public string LayerName { get; set; }
        public int NewStatus { get; set; }
        public int ObjectIndex { get; set; }
    }
}
