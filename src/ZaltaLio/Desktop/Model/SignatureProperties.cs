/*
 * Carries five string values for a signature, each null until set.
 */
using System;

namespace ZaltaLio.Desktop.Model
{
    public class SignatureProperties
    {
        public String Email { get; set; }
        public String LastSync { get; set; }
        public String ApiKey { get; set; }
        public String Color { get; set; }
        public String Icon { get; set; }
    }
}
