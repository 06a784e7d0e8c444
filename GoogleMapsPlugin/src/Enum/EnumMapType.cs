/*
 * Declares enumerations for map kind, address source and direction type, each numbered from 1, so
 * the default value 0 matches no member.
 */
using System;

namespace GoogleMapsPlugin.Enum
{
     public enum eMapType
     {
          Places = 1,
          Direction = 2
     }
     public enum eAdressType
     {
          ClientMain = 1,
          ClientCorrespondence = 2,
          Document = 3
     }

     public enum eDirectionType
     {
          Zwykła = 1,
          Powrotna = 2
     }
}
