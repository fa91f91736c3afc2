/*
 * Defines role names as string constants and comma-separated combinations of them.
 */
namespace NormeDex
{
    public static class UserRolesString
    {
        public const string None = " ";
        public const string Administrator = "Administrator";
        public const string Users = "User";
        public const string Agent = "Agent";
        public const string Staff = "Staff";
        /// <summary>
        /// These combinations are mutable static fields rather than constants, joined by comma and
        /// space.
        /// </summary>
        public static string AdminOrStaff = "Administrator, Staff";
        public static string AdminOrAgent = "Administrator, Agent";
        public static string AdminOrAgentOrStaff = "Administrator, Agent, Staff";
    }
}
