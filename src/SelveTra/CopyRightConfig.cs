/*
 * Plain holder for one public Version string, which stays null until assigned.
 */
using System;

namespace SelveTra
{
   public class CopyRightConfig
    {
       public string Version;
    }
}
