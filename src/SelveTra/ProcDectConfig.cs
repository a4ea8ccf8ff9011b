/*
 * Plain holder for four public string fields, each null until assigned.
 */
using System;

namespace SelveTra
{
   public class ProcDectConfig
    {
       public string ProcessName;
       public string Version;
       public string DectectStyle;
       public string MarsProtol;
    }
}
