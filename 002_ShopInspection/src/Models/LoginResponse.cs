/*
 * Carries a login result: whether it was valid and an error message.
 */
using System;
namespace ShopInspection.Models
{
    public class LoginResponse: BaseModel
    {
        public bool loginValid { get; set; }
        public String error { get; set; }
    }
}
