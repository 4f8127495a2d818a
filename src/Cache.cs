/*
 * Stores files for one project under the temporary cache path in AssetBundles/<project ID>, naming
 * every folder and file by an MD5 hash of its own name. Init must run first, since the root folder
 * and the hashing both depend on the project ID it sets. Each public call maps its path through
 * EncryptPath, which also creates the needed folders, then reads, writes, checks or deletes at the
 * hashed location. Text passes through UTools.Encrypt and UTools.Decrypt, while byte arrays are
 * stored as given.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace VELNELIA.VALDEZO
{
    /// <summary>
    /// 简易缓存处理
    /// </summary>
    public static class Cache
    {
        /// <summary>
        /// Empty until Init runs, in which case every built path starts with a bare "/".
        /// </summary>
        static string m_Path = string.Empty;
        static string m_ProjectID = string.Empty;

        public static string path { get { return m_Path; } }

        /// <summary>
        /// Hashes one name into a folder directly under the cache root and creates that folder if
        /// it is absent.
        /// </summary>
        static string GetPath(string str)
        {
            string folder = m_Path + "/" + EncryptString(str);
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            return folder;
        }

        static string EncryptString(string str)
        {
            // The MD5 of the UTF-8 text, in hex, is the same in every run, so cached names are found
            // again after a restart. The project ID is appended so the same name hashes differently
            // per project.
            return System.Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(str + m_ProjectID)));
        }

        /// <summary>
        /// A coroutine that sets the project ID before building the root path from it, ensures that
        /// folder exists, then yields once.
        /// </summary>
        public static IEnumerator Init(string projectID)
        {
            m_ProjectID = projectID;

            m_Path = Application.temporaryCachePath + "/AssetBundles/" + m_ProjectID;

            UTools.CreateDirectory(m_Path);

            yield return null;
        }

        public static string EncryptPath(string path)
        {
            return EncryptPath(path, true);
        }

        /// <summary>
        /// Hashes each segment separately and rejoins them with '/', so "ui/icon.png" becomes
        /// "H(ui)/H(icon.png)" with H a 32-character hex MD5; "ui\icon.png" gives the same
        /// forward-slash result.
        /// </summary>
        public static string EncryptPath(string path, bool isFile)
        {
            string temp = string.Empty;
            if (path.Contains("/"))
            {
                string[] tempArray = path.Split(new char[] { '/' });
                tempArray = tempArray.ToList().Select(s => EncryptString(s)).ToArray();
                temp = string.Join("/", tempArray);
            }
            if (path.Contains("\\"))
            {
                string[] tempArray = path.Split(new char[] { '\\' });
                tempArray = tempArray.ToList().Select(s => EncryptString(s)).ToArray();
                temp = string.Join("/", tempArray);
            }
            // A path with no separator is hashed whole as a single name.
            if (string.IsNullOrEmpty(temp))
                temp = EncryptString(path);
            // For a file, the last segment is dropped and only its parent folders are created; a
            // one-segment path leaves an empty list, so just the cache root is ensured.
            if (isFile)
            {
                List<string> tempList = temp.Split(new char[] { '/' }).ToList();
                tempList.RemoveAt(tempList.Count - 1);
                UTools.CreateDirectory(m_Path + "/" + string.Join("/", tempList.ToArray()));
            }
            else
            {
                UTools.CreateDirectory(m_Path + "/" + temp);
            }
            return temp;
        }

        public static void Clear()
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            Directory.CreateDirectory(path);
        }

        public static void Clear(string path)
        {
            // Treats the path as a folder, deletes its hashed directory with all contents and
            // recreates it empty.
            string pathCombin = Cache.path + "/" + EncryptPath(path, false);
            if (Directory.Exists(pathCombin))
                Directory.Delete(pathCombin, true);
            Directory.CreateDirectory(pathCombin);
        }

        public static void Delete(string filePath)
        {
            string tempPath = path + "/" + EncryptPath(filePath);
            if (File.Exists(tempPath))
                File.Delete(tempPath);
        }

        public static bool Exists(string filePath)
        {
            return File.Exists(path + "/" + EncryptPath(filePath));
        }

        /// <summary>
        /// length stays 0 when the file is missing.
        /// </summary>
        public static bool Exists(string filePath, out long length)
        {
            string temp = path + "/" + EncryptPath(filePath);

            bool exists = File.Exists(temp);

            length = 0L;

            if (exists)
                length = new FileInfo(temp).Length;

            return exists;
        }

        public static void Write(string filePath, byte[] bytes)
        {
            File.WriteAllBytes(path + "/" + EncryptPath(filePath), bytes);
        }

        /// <summary>
        /// Text is passed through UTools.Encrypt, so it must be read back with ReadText rather than
        /// Read.
        /// </summary>
        public static void Write(string filePath, string text)
        {
            File.WriteAllText(path + "/" + EncryptPath(filePath), UTools.Encrypt(text));
        }

        public static byte[] Read(string filePath)
        {
            return File.ReadAllBytes(path + "/" + EncryptPath(filePath));
        }

        public static string ReadText(string filePath)
        {
            return UTools.Decrypt(File.ReadAllText(path + "/" + EncryptPath(filePath)));
        }

        /// <summary>
        /// On a miss, bytes is an empty array rather than null.
        /// </summary>
        public static bool TryRead(string filePath, out byte[] bytes)
        {
            if (!Exists(filePath))
            {
                bytes = new byte[0];
                return false;
            }

            bytes = Read(filePath);
            return true;
        }
    }
}
