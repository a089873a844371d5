/*
 * Declares an internal asynchronous contract covering token setup, sign-out, profile and group
 * lookups returned as string-keyed dictionaries, and uploading or listing files by group id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace IXVEVO.Server.MIK.SDKCore.Helper.Azure
{
    internal interface IActiveDirectory
    {
         Task InitTokens();
         Task<bool> SignOutAsync();
         Task<Dictionary<String, Object>> GetProfileAsync();
         Task<List<Dictionary<String, String>>> GetOrgADGroupsAsync();
         Task<List<Dictionary<String, String>>> GetADGroupsMemberOfAsync();
         Task<bool> UploadFileAsync(String fileName, FileStream fileStream, String groupId);
         Task<List<Dictionary<String, String>>> ListFilesAsync(String groupId);
    }
}
