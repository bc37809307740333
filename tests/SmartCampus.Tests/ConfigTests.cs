/*
 * Checks that an account saved through AccounConfig reads back whole while the file on disk holds
 * neither the phone number nor the password, and that ConfigReader takes its HTTP address from
 * config.json when that file exists and a default otherwise. The tests share files in the
 * program's folder and static state, so the assembly attribute turns off parallel test runs.
 */
using System;
using System.IO;
using SmartCampusNimSDK;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartCampus.Tests
{
    public class ConfigTests
    {
        public ConfigTests()
        {
            // SaveLoginAccounts writes to the working folder and GetAccountList reads from the
            // program's folder: the program is started from its own folder, so both are the same.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        }

        [Fact]
        public void RemembersAccountWithoutPlainText()
        {
            // Deleting the file first makes GetAccountList report no saved account as null.
            File.Delete("accinfo.data");
            Assert.Null(AccounConfig.GetAccountList());

            AccounConfig.SaveLoginAccounts(new SmartCampusModel.Config { Name = "13800000001", Password = "secret123", index = 2, SchoolPrivate = 1 });

            var config = AccounConfig.GetAccountList();
            Assert.Equal("13800000001", config.Name);
            Assert.Equal("secret123", config.Password);
            Assert.Equal(2, config.index);
            Assert.Equal(1, config.SchoolPrivate);
            string disk = File.ReadAllText("accinfo.data");
            Assert.DoesNotContain("13800000001", disk);
            Assert.DoesNotContain("secret123", disk);
        }

        [Fact]
        public void HttpUrlComesFromConfigJson()
        {
            // With no config.json, GetHttpUrl falls back to its built-in address.
            File.Delete("config.json");
            Assert.Equal("http://campus.example", ConfigReader.GetHttpUrl());
            File.WriteAllText("config.json", "{\"HttpUrl\":\"http://127.0.0.1:5080\"}");
            // The finally block removes the file even when the assertion fails, so later tests see
            // the default again.
            try
            {
                Assert.Equal("http://127.0.0.1:5080", ConfigReader.GetHttpUrl());
            }
            finally
            {
                File.Delete("config.json");
            }
        }
    }
}
