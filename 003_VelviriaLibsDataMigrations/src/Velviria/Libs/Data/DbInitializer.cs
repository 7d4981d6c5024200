/*
 * Applies pending schema migrations and fills an empty or partly filled database with starting
 * data. Initialize migrates the schema, and SeedData must run after it because every block in
 * SeedData queries tables that the migrations create. SeedData works through independent blocks in
 * a fixed order: application settings, the chart of accounts tree, a fiscal period, permissions,
 * an admin user and role, a unit, a system person, cashier chairs per warehouse, and provinces
 * with cities and role codes read from two Excel sheets. Each block runs only behind its own
 * existence check and saves on its own, so a failure leaves the earlier blocks committed.
 */
using Velviria.Libs.Data.Migrations;
using Microsoft.EntityFrameworkCore;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.IO;
using Velviria.Models.Entities;
using Velviria.Models.Org.Entities;
using Velviria.Models.Enums.Entities;
using System.Runtime.CompilerServices;

namespace Velviria.Libs.Data
{
    /// <summary>
    /// Holds one DatabaseContext for its whole life and runs migration and seeding against it; no
    /// method here disposes that context or starts an explicit transaction.
    /// </summary>
    public class DbInitializer
    {   
        /// <summary>
        /// The single shared context used by every block of SeedData; entities added in one block
        /// stay tracked by it when later blocks run.
        /// </summary>
        private readonly DatabaseContext context;
        /// <summary>
        /// Takes the context as given and keeps it; no null check is made, so a null context only
        /// fails when Initialize or SeedData first touches it.
        /// </summary>
        public DbInitializer(DatabaseContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Brings the schema up to date and should be called before SeedData, since seeding assumes
        /// every table it queries already exists.
        /// </summary>
        public void Initialize()
        {
            // Migrate applies any migrations not yet recorded in the database and creates the
            // database if it is missing; it does nothing when the schema is already current.
            context.Database.Migrate();
        }

        /// <summary>
        /// Inserts the starting rows, block by block, each guarded by a check so an existing row or
        /// table is left alone. Blocks call SaveChanges one at a time, which matters where a later
        /// block reads generated keys or rows saved by an earlier one, as the admin role does with
        /// permission ids. The Excel-based blocks read files relative to the process working
        /// directory.
        /// </summary>
        public void SeedData()
        {
            #region Tax
            // Looks up the setting by both scope and key, so a row with key Tax under another
            // scope does not stop the application-wide one from being added. Because the check is
            // per key, a newly added setting block still runs on a database that already has the
            // others.
            if (!context.Set<MainSettings>().Any(a => a.SettingScope == SettingScopes.Application && a.Key == "Tax"))
            {
                // Only DecimalValue is filled for this setting; the other value fields keep the
                // entity's defaults.
                context.Set<MainSettings>().Add(new MainSettings
                {
                    Key = "Tax",
                    DecimalValue = 0.6m,
                    SettingScope = SettingScopes.Application
                });
                // Saving right away means a failure in a later block does not undo this setting.
                context.SaveChanges();
            }
            #endregion Tax

            #region Avarez
            // Same per-key, per-scope check as the Tax block, so this setting is added on its own
            // whenever it is missing.
            if (!context.Set<MainSettings>().Any(a => a.SettingScope == SettingScopes.Application && a.Key == "Avarez"))
            {
                context.Set<MainSettings>().Add(new MainSettings
                {
                    Key = "Avarez",
                    DecimalValue = 0.3m,
                    SettingScope = SettingScopes.Application
                });
                context.SaveChanges();
            }
            #endregion Avarez

            #region CheckInventory
            // This setting is stored through BoolValue rather than DecimalValue, so readers of the
            // key must look at that field. It is seeded as false.
            if (!context.Set<MainSettings>().Any(a => a.SettingScope == SettingScopes.Application && a.Key == "CheckInventory"))
            {
                context.Set<MainSettings>().Add(new MainSettings
                {
                    Key = "CheckInventory",
                    BoolValue = false,
                    SettingScope = SettingScopes.Application
                });
                context.SaveChanges();
            }
            #endregion CheckInventory

            #region AccAccounts

            // The whole account tree is inserted only when the table has no rows at all. Accounts
            // added to this literal later will not reach a database that already holds any
            // account.
            if (!context.AccAccounts.Any())
            {
                // AddRange is given only the nine top-level accounts; the nested Children lists
                // are part of the same object graph, so SaveChanges inserts every descendant and
                // links each one to its parent. Codes grow by appending digits to the parent's
                // code: top level one digit, second level three, third level six, fourth level
                // nine, as in 1, 101, 101002, 101002001. Nature follows the depth in that order:
                // Groupable, Financial, Detailed, FloatItem. Groups 6, 7 and 8 use
                // TemporaryAccount with Status Undefined, and groups 1 to 5 and 9 use
                // PublicAccount with Status Active.
                context.AccAccounts.AddRange(new List<AccAccounts>
                {
                    new AccAccounts {Code = "1", Desc = "دارایی های جاری", Nature = AccountNatures.Groupable, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active,
                        Children = new List<AccAccounts>
                        {
                            new AccAccounts {Code = "101", Desc = "موجودی نقد و بانک", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active,
                                Children = new List<AccAccounts>
                                {
                                    new AccAccounts {Code = "101001", Desc = "صندوق", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                    new AccAccounts {Code = "101002", Desc = "بانک ها", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active,
                                        Children = new List<AccAccounts>
                                        {
                                            new AccAccounts{Code="101002001",Desc ="بانک ملت",Nature=AccountNatures.FloatItem,Type=AccountTypes.PublicAccount,Status=StatusTypes.Active}
                                        }
                                    },
                                    new AccAccounts {Code = "101003", Desc = "تنخواه گردانها", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active}
                                }
                            },
                            new AccAccounts {Code = "102", Desc = "سرمایه گذاری کوتاه مدت", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                            new AccAccounts {Code = "103", Desc = "حسابها و اسناد دریافتنی تجاری", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active,
                                Children = new List<AccAccounts>
                                {
                                    new AccAccounts {Code = "103001", Desc = "اسناد دریافتنی در جریان وصول", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                    new AccAccounts {Code = "103002", Desc = "اسناد دریافتنی نزد صندوق", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                    new AccAccounts {Code = "103003", Desc = "حسابهای دریافتنی تجاری", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active}
                                }
                            },
                            new AccAccounts {Code = "104", Desc = "سایر حسابها و اسناد دریافتنی", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active,
                                Children = new List<AccAccounts>
                                {
                                    new AccAccounts {Code = "104001", Desc = "وام کارکنان", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                    new AccAccounts {Code = "104002", Desc = "مساعده کارکنان", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                    new AccAccounts {Code = "104003", Desc = "مالیات بر ارزش افزوده خرید", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                    new AccAccounts {Code = "104004", Desc = "کسر کار", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                    new AccAccounts {Code = "104005", Desc = "حسابهای دریافتنی غیر تجاری", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                    new AccAccounts {Code = "104006", Desc = "سایر کسورات", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active}
                                }
                            },
                            new AccAccounts {Code = "105", Desc = "موجودی مواد و کالا", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active,
                                Children = new List<AccAccounts>
                                {
                                    new AccAccounts {Code = "105001", Desc = "موجودی مواد و کالا", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                    new AccAccounts {Code = "105002", Desc = "انبار مرکزی", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active}
                                }
                            },
                            new AccAccounts {Code = "106", Desc = "سفارشات و پیش پرداختها", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                            new AccAccounts {Code = "107", Desc = "سپرده ها و ودایع", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active,
                                Children = new List<AccAccounts>
                                {
                                    new AccAccounts {Code = "107001", Desc = "سپرده مالیات تکلیفی", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                    new AccAccounts {Code = "107002", Desc = "سپرده شرکت در مناقصه و مزایده", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                    new AccAccounts {Code = "107003", Desc = "سپرده بیمه", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                    new AccAccounts {Code = "107004", Desc = "سپرده حسن انجام کار", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                    new AccAccounts {Code = "107005", Desc = "سپرده ضمانت نامه", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active}
                                }
                            }
                        }
                        },
                new AccAccounts {Code = "2", Desc = "دارایی های غیر جاری", Nature = AccountNatures.Groupable, Type = AccountTypes.PublicAccount,Status = StatusTypes.Active,
                    Children = new List<AccAccounts>
                    {
                        new AccAccounts {Code = "201", Desc = "دارایی های ثابت مشهود", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount,Status = StatusTypes.Active,
                            Children = new List<AccAccounts>
                            {
                                new AccAccounts {Code = "201001", Desc = "اثاثیه اداری", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                new AccAccounts {Code = "201002", Desc = "ساختمان", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                new AccAccounts {Code = "201003", Desc = "ابزار و لوازم فنی", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                new AccAccounts {Code = "201004", Desc = "لوازم و تجهیزات", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                new AccAccounts {Code = "201005", Desc = "وسیله نقلیه", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active}
                            }
                        },
                        new AccAccounts {Code = "202", Desc = "استهلاک انباشته دارایی های ثابت", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                        new AccAccounts {Code = "203", Desc = "دارایی های در جریان تکمیل", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                        new AccAccounts {Code = "204", Desc = "دارایی های نامشهود", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount,Status = StatusTypes.Active,
                            Children = new List<AccAccounts>
                            {
                                new AccAccounts {Code = "204001", Desc = "نرم افزار", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active}
                            }
                        },
                        new AccAccounts {Code = "205", Desc = "سرمایه گذاری بلند مدت", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount,Status = StatusTypes.Active,
                            Children = new List<AccAccounts>
                            {
                                new AccAccounts {Code = "205001", Desc = "سرمایه گذاری اوراق مشارکت", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                new AccAccounts {Code = "205002", Desc = "سرمایه گذاری در سایر شرکت ها", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active}
                            }
                        },
                        new AccAccounts {Code = "299", Desc = "سایر دارایی های غیر جاری", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active}
                            }
                        },
                new AccAccounts {Code = "3", Desc = "بدهی های جاری", Nature = AccountNatures.Groupable, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active,
                    Children = new List<AccAccounts>
                    {
                        new AccAccounts {Code = "301", Desc = "حسابها و اسناد پرداختنی تجاری", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active,
                            Children = new List<AccAccounts>
                            {
                                new AccAccounts {Code = "301001", Desc = "اسناد پرداختنی", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                new AccAccounts {Code = "301002", Desc = "حسابهای پرداختنی", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active}
                            }
                        },
                        new AccAccounts {Code = "302", Desc = "سایر حسابها و اسناد پرداختنی", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active,
                            Children = new List<AccAccounts>
                            {
                                new AccAccounts {Code = "302001", Desc = "مالیات حقوق و دستمزد", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                new AccAccounts {Code = "302002", Desc = "مالیات تکلیفی", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount,Status = StatusTypes.Active},
                                new AccAccounts {Code = "302003", Desc = "سپرده بیمه پرداختنی", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount,Status = StatusTypes.Active},
                                new AccAccounts {Code = "302004", Desc = "مالیات بر ارزش افزوده", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount,Status = StatusTypes.Active},
                                new AccAccounts {Code = "302005", Desc = "بیمه پرداختنی حقوق و دستمزد", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount,Status = StatusTypes.Active},
                                new AccAccounts {Code = "302006", Desc = "خالص حقوق پرداختی", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                new AccAccounts {Code = "302007", Desc = "مالیات اجاره", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                new AccAccounts {Code = "302008", Desc = "سپرده وام قرض الحسنه کارکنان", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                new AccAccounts {Code = "302009", Desc = "اداره امور مالیاتی", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active}
                            }
                        },
                        new AccAccounts {Code = "303", Desc = "سفارشات و پیش پرداختها", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                        new AccAccounts {Code = "304", Desc = "سود سهام پرداختنی", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                        new AccAccounts {Code = "305", Desc = "سپرده های پرداختنی", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                        new AccAccounts {Code = "306", Desc = "ذخایر", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active}
                            }
                        },
                new AccAccounts {Code = "4", Desc = "بدهی های غیر جاری", Nature = AccountNatures.Groupable, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active,
                    Children = new List<AccAccounts>
                    {
                        new AccAccounts {Code = "401", Desc = "حسابها و اسناد پرداختنی بلند مدت تجاری", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                        new AccAccounts {Code = "402", Desc = "سایر حسابها و اسناد پرداختنی بلند مدت", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                        new AccAccounts {Code = "403", Desc = "تسهیلات و اعتبار مالی دریافتنی بلند مدت", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                        new AccAccounts {Code = "404", Desc = "ذخیره مزایای پایان خدمت کارکنان", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                        new AccAccounts {Code = "405", Desc = "درامد های انتقالی به دوره های آتی", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active}
                            }
                        },
                new AccAccounts {Code = "5", Desc = "حقوق صاحبان سهام", Nature = AccountNatures.Groupable, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active,
                    Children = new List<AccAccounts>
                    {
                        new AccAccounts {Code = "501", Desc = "سرمایه پرداخت شده", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                        new AccAccounts {Code = "502", Desc = "اندوخته قانونی", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                        new AccAccounts {Code = "503", Desc = "سایر اندوخته ها", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                        new AccAccounts {Code = "504", Desc = "سود و زیان انباشته", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active,
                            Children = new List<AccAccounts>
                            {
                                new AccAccounts
                                {Code = "504001",Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active,Desc = "سود و زیان انباشته"}
                            }
                        }
                              }
                            },
                new AccAccounts {Code = "6", Desc = "درآمدها", Nature = AccountNatures.Groupable, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined,
                    Children = new List<AccAccounts>
                    {
                        new AccAccounts {Code = "601", Desc = "فروش", Nature = AccountNatures.Financial, Type = AccountTypes.TemporaryAccount,Status = StatusTypes.Undefined,
                            Children = new List<AccAccounts>
                            {
                                new AccAccounts {Code = "601001", Desc = "فروش", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "601002", Desc = "تخفیفات فروش", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "601003", Desc = "برگشت از فروش", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined}
                            }
                        },
                        new AccAccounts {Code = "602", Desc = "درآمد اجاره بها", Nature = AccountNatures.Financial, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined,
                            Children = new List<AccAccounts>
                            {
                                new AccAccounts {Code = "602001", Desc = "درامد اجاره بها تجاری", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "602002", Desc = "درآمد اجاره بهای اداری", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined}
                            }
                        },
                        new AccAccounts {Code = "603", Desc = "سایر درامدهای عملیاتی", Nature = AccountNatures.Financial, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                        new AccAccounts {Code = "604", Desc = "سایر درامدهای غیر عملیاتی", Nature = AccountNatures.Financial, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined,
                            Children = new List<AccAccounts>
                            {
                                new AccAccounts {Code = "604001", Desc = "سود حاصل از سپرده بانکی", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "604002", Desc = "درامد سرمایه گذاری", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined}
                            }
                        }
                            }
                        },
                new AccAccounts {Code = "7", Desc = "بهای تمام شده", Nature = AccountNatures.Groupable, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined,
                    Children = new List<AccAccounts>
                    {
                        new AccAccounts {Code = "701", Desc = "بهای تمام شده", Nature = AccountNatures.Financial, Type = AccountTypes.TemporaryAccount,Status = StatusTypes.Undefined,
                            Children = new List<AccAccounts>
                            {
                                new AccAccounts {Code = "701001", Desc = "بهای تمام شده", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined}
                            }
                        }
                            }
                        },
                new AccAccounts {Code = "8", Desc = "هزینه ها", Nature = AccountNatures.Groupable, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined,
                    Children = new List<AccAccounts>
                    {
                        new AccAccounts {Code = "801", Desc = "حقوق و دستمزد", Nature = AccountNatures.Financial, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined,
                            Children = new List<AccAccounts>
                            {
                                new AccAccounts {Code = "801001", Desc = "حقوق ثابت", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "801002", Desc = "حق مسکن", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "801003", Desc = "حق خواروبار", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "801004", Desc = "اضافه کاری", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "801005", Desc = "بیمه کارفرما", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "801006", Desc = "بیمه بیکاری", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "801007", Desc = "پاداش", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "801008", Desc = "حق ماموریت", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "801009", Desc = "عیدی", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "801010", Desc = "هزینه مزایای پایان خدمت کارکنان", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "801011", Desc = "هزینه مرخصی استفاده نشده", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "801012", Desc = "پایه سنوات", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined}

                            }
                        },
                        new AccAccounts {Code = "802", Desc = "هزینه های عملیاتی", Nature = AccountNatures.Financial, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined,
                            Children = new List<AccAccounts>
                            {
                                new AccAccounts {Code = "802001", Desc = "هزینه حمل و نقل و انبارداری", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "802002", Desc = "هزینه پذیرایی", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "802003", Desc = "ملزومات مصرفی", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "802004", Desc = "هزینه صدور ضمانتنامه", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "802005", Desc = "هزینه چاپ و فتوکپی", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "802006", Desc = "هزینه سفر", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "802007", Desc = "هزینه پشتیبانی و گارانتی", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "802008", Desc = "هزینه تبلیغات", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "802009", Desc = "هزینه طراحی سایت", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "802010", Desc = "هزینه متفرقه", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                            }
                        },
                        new AccAccounts {Code = "803", Desc = "هزینه های غیر عملیاتی", Nature = AccountNatures.Financial, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined,
                            Children = new List<AccAccounts>
                            {
                                new AccAccounts {Code = "803001", Desc = "هزینه آبدارخانه و پذیرایی", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "803002", Desc = "هزینه پیک", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "803003", Desc = "هزینه تعمیر و نگهداری تاسیسات و ساختمان", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "803004", Desc = "هزینه گاز مصرفی", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "803005", Desc = "هزینه برق مصرفی", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "803006", Desc = "هزینه تلفن", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "803007", Desc = "هزینه اداری", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "803008", Desc = "هزینه اینترنت", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "803009", Desc = "هزینه آب مصرفی", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "803010", Desc = "هزینه پست", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined}
                            }
                        },
                        new AccAccounts {Code = "804", Desc = "مالی", Nature = AccountNatures.Financial, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined,
                            Children = new List<AccAccounts>
                            {
                                new AccAccounts {Code = "804001", Desc = "خدمات کارمزد بانکی", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "804002", Desc = "خرید سفته", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                                new AccAccounts {Code = "804003", Desc = "کارمزد تبدیل ارز", Nature = AccountNatures.Detailed, Type = AccountTypes.TemporaryAccount, Status = StatusTypes.Undefined},
                            }
                        }
                            }
                        },
                 new AccAccounts {Code = "9", Desc = "حسابهای انتظامی", Nature = AccountNatures.Groupable, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active,
                    Children = new List<AccAccounts>
                    {
                        new AccAccounts {Code = "901", Desc = "حسابهای انتظامی", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active,
                            Children = new List<AccAccounts>
                            {
                                new AccAccounts {Code = "901001", Desc = "اسناد تضامینی ما نزد دیگران", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                new AccAccounts {Code = "901002", Desc = "اسناد تضامینی دیگران نزد ما", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active},
                                new AccAccounts {Code = "901003", Desc = "کالای امانی ما نزد دیگران", Nature = AccountNatures.Detailed, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active}

                            }
                        },
                        new AccAccounts {Code = "902", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active,Desc = "سایر حسابهای انتظامی"},
                        new AccAccounts {Code = "903", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active,Desc = "تراز افتتاحیه"},
                        new AccAccounts {Code = "905", Desc = "اختتامیه", Nature = AccountNatures.Financial, Type = AccountTypes.PublicAccount, Status = StatusTypes.Active}

                            }
                        }
                    });

                // One save writes the full tree, so either every seeded account is stored or, on
                // an exception, none of this block is.
                context.SaveChanges();
            }
            #endregion

            #region MainSaleMali

            // Adds a single fiscal period only when no period exists; an existing period of any
            // kind suppresses this one.
            if(!context.MainSaleMali.Any())
            {
                // The period gets fixed From and Until bounds, a description string and UID 1.
                // DateTime.Parse reads the text with the current culture's rules.
                context.MainSaleMali.Add(new MainSaleMali() { Desc = "1401", From= DateTime.Parse("2022-3-21"), Until = DateTime.Parse("2023-3-20"), UID=1 });
                // Saved before the permissions block so that a failure there does not lose the
                // period.
                context.SaveChanges();
            }

            #endregion

            #region MainPermissions

            // This list is built on every call, but it is stored only when the permissions table
            // is empty; otherwise it is replaced below by the stored rows. Each entry pairs a
            // display name with a unit and an enum value. Two entries share the same
            // PermissionEnum value, so the enum alone does not identify a row in this list.
            List<MainPermissions> Permissions = new List<MainPermissions>()
            {
                new MainPermissions{Name = "افزودن سند",PermissionUnit = PermissionUnits.Acc,PermissionEnum = PermissionEnums.NewAcc},
                new MainPermissions{Name = "ویرایش سند",PermissionUnit = PermissionUnits.Acc,PermissionEnum = PermissionEnums.EditAcc},
                new MainPermissions{Name = "حذف سند",PermissionUnit = PermissionUnits.Acc,PermissionEnum = PermissionEnums.DeleteAcc},
                new MainPermissions{Name = "لیست اسناد",PermissionUnit = PermissionUnits.Acc,PermissionEnum = PermissionEnums.ListAcc},
                new MainPermissions{Name = "مرور حساب",PermissionUnit = PermissionUnits.Acc,PermissionEnum = PermissionEnums.AccBrowse},
                new MainPermissions{Name = "گزارش شناورها",PermissionUnit = PermissionUnits.Acc,PermissionEnum = PermissionEnums.FloatReport},
                new MainPermissions{Name = "دفاتر",PermissionUnit = PermissionUnits.Acc,PermissionEnum = PermissionEnums.Account},
                new MainPermissions{Name = "کدینگ ها",PermissionUnit = PermissionUnits.Acc,PermissionEnum = PermissionEnums.AllCoding},
                new MainPermissions{Name = "مراکز هزینه",PermissionUnit = PermissionUnits.Acc,PermissionEnum = PermissionEnums.FloatCenters},
                new MainPermissions{Name = "پروژه ها",PermissionUnit = PermissionUnits.Acc,PermissionEnum = PermissionEnums.FloatProjects},
                new MainPermissions{Name = "لیست اشخاص",PermissionUnit = PermissionUnits.Acc,PermissionEnum = PermissionEnums.FloatPersons},
                new MainPermissions{Name = "کدینگ های منتخب",PermissionUnit = PermissionUnits.Acc,PermissionEnum = PermissionEnums.Coding},
                new MainPermissions{Name = "گزارش سود و زیان",PermissionUnit = PermissionUnits.Acc,PermissionEnum = PermissionEnums.GenerateProfitLossReport},
                new MainPermissions{Name = "گزارش ماتریسی",PermissionUnit = PermissionUnits.Acc,PermissionEnum = PermissionEnums.GenerateTrialBalanceReport},
                new MainPermissions{Name = "دفاتر قانونی",PermissionUnit = PermissionUnits.Acc,PermissionEnum = PermissionEnums.LegalDepartments},
                new MainPermissions{Name = "درخواست خرید",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.NewBuyRequest},
                new MainPermissions{Name = "افزودن فاکتور خرید",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.InsertBuyFactor},
                new MainPermissions{Name = "ویرایش فاکتور خرید",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.EditBuyFactor},
                new MainPermissions{Name = "لیست قبض خرید",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.ReceiptList},
                new MainPermissions{Name = "لیست حواله انبار",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.AllFacilities},
                new MainPermissions{Name = "افزودن حواله انبار",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.InsertFacility},
                new MainPermissions{Name = "ویرایش حواله انبار",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.EditFacility},
                new MainPermissions{Name = "لیست انتقال انبار",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.AllBarTransport},
                new MainPermissions{Name = "افزودن انتقال انبار",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.InsertBarTransport},
                new MainPermissions{Name = "ویرایش انتقال انبار",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.EditBarTransport},
                new MainPermissions{Name = "لیست حواله خرید",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.AllPurchaseVouchers},
                new MainPermissions{Name = "افزودن حواله خرید",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.InsertPurchaseVouchers},
                new MainPermissions{Name = "ویرایش حواله خرید",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.EditPurchaseVouchers},
                new MainPermissions{Name = "لیست حواله فروش",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.AllSaleVouchers},
                new MainPermissions{Name = "افزودن حواله فروش",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.InsertSaleFactor},
                new MainPermissions{Name = "ویرایش حواله فروش",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.EditSaleVouchers},
                new MainPermissions{Name = "افزودن فاکتور فروش",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.InsertSaleFactor},
                new MainPermissions{Name = "ویرایش فاکتور فروش",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.EditSaleFactor},
                new MainPermissions{Name = "لیست فاکتور فروش",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.AllSalesInvoices},
                new MainPermissions{Name = "مشاهده اسناد تراکنش ها",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.ViewTransactionDocuments},
                new MainPermissions{Name = "تسویه فاکتور فروش",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.InvoiceSettlement},
                new MainPermissions{Name = "ارسال فاکتور فروش به سامانه مودیان",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.SendEInvoiceAsync},
                new MainPermissions{Name = "لیست فاکتورهای خدمات",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.ServicesInvoices},
                new MainPermissions{Name = "افزودن فاکتور خدمات",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.InsertServiceInvoice},
                new MainPermissions{Name = "ویرایش فاکتور خدمات",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.EditServiceInvoice},
                new MainPermissions{Name = "لیست خدمات",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.Services},
                new MainPermissions{Name = "گزارش تفکیک کالا",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.CommodityDetail},
                new MainPermissions{Name = "لیست کالا",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.AllCommodity},
                new MainPermissions{Name = "افزودن برگشت از فروش",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.InsertBarInSaleVouchers},
                new MainPermissions{Name = "لیست برگشت از فروش",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.BarInSaleVouchers},
                new MainPermissions{Name = "لیست انبارها",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.AllWarehouses},
                new MainPermissions{Name = "افزودن انبار",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.InsertWarehouse},
                new MainPermissions{Name = "ویرایش انبار",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.EditWarehouse},
                new MainPermissions{Name = "گزارش موجودی ریالی",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.StockRial},
                new MainPermissions{Name = "گزارش موجودی تعدادی",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.stockQuantities},
                new MainPermissions{Name = "لیست واحدهای کالا",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.AllCommodityUnits},
                new MainPermissions{Name = "سامانه مودیان",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.Tamudi},
                new MainPermissions{Name = "گزارش فروش مشتری",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.CommoditySaleReport},
                new MainPermissions{Name = "گزارش فروش شخص",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.SalePersonReport},
                new MainPermissions{Name = "گزارش فروش خالص",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.PersonSales},
                new MainPermissions{Name = "اصلاح بهای تمام شده",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.ChangeCostPermission},
                new MainPermissions{Name = "حذف فاکتور فروش",PermissionUnit = PermissionUnits.Sal,PermissionEnum = PermissionEnums.DeleteInvoice},
            };

            // An all-or-nothing check: if even one permission exists, none of the list is
            // inserted, so new entries appended to the list reach only databases whose table is
            // still empty.
            if (!context.MainPermissions.Any())
            {
                // The entities are new, so their Id values are filled in by SaveChanges below. The
                // admin user block reads those ids afterwards.
                context.MainPermissions.AddRange(Permissions);
                // After this save each entity in Permissions carries its database-generated Id,
                // which is what lets the admin role map every permission by a.Id.
                context.SaveChanges();
            }
            else
            {
                // When permissions already exist, the variable is pointed at the stored rows so
                // that the admin user built below links to real ids rather than to unsaved list
                // entries whose Id would still be the default.
                Permissions = context.MainPermissions.ToList();
            }
            #endregion

            #region MainUsers

            // The admin user, together with its role, is created only when there are no users at
            // all.
            if (!context.MainUsers.Any())
            {
                // The role is created inline through the Role navigation, so one save inserts the
                // user, a new role and one role-permission link per entry in Permissions. For
                // example, with 58 permissions saved above, the role gets 58 link rows, each
                // pointing to one permission Id. IsSuperAdmin is set on the user itself,
                // separately from the role's permission links.
                context.MainUsers.Add(new MainUsers
                {
                    Name = "ادمین",
                    Password = 1,
                    Role = new MainRoles
                    {
                        Name = "ادمین",
                        RolePermissions = Permissions.Select(a => new MainRolePermissions { PermissionId = a.Id }).ToList()
                    },
                    IsSuperAdmin = true
                });
                // This save also inserts the inline role, so MainRoles is no longer empty when the
                // next block checks it.
                context.SaveChanges();
            }


            #endregion MainUsers

            #region MainRoles

            // Since the admin user block above creates a role, this block adds its role only when
            // users already existed while the roles table was empty.
            if (!context.MainRoles.Any())
            {
                // Links the role to permission ids 1 to 4 by literal value. Those rows must exist
                // in MainPermissions for the save to keep the links consistent.
                var role = new MainRoles
                {
                    Name = "ادمین",
                    RolePermissions = new List<MainRolePermissions>
                    {
                        new MainRolePermissions{PermissionId = 1},
                        new MainRolePermissions{PermissionId = 2},
                        new MainRolePermissions{PermissionId = 3},
                        new MainRolePermissions{PermissionId = 4},
                    }
                };
                // The array wrapper lets AddRange insert the single role together with its four
                // link rows.
                context.MainRoles.AddRange(new[] { role });
                context.SaveChanges();
            }

            #endregion MainRoles

            #region TrUnits

            // Adds one root unit when there are no units; IsRoot marks it as a root unit, and no
            // parent or conversion data is set here.
            if (!context.TrUnits.Any())
            {
                context.TrUnits.Add(new TrUnits
                {
                    IsRoot = true,
                    Name = "عدد"
                });
                context.SaveChanges();
            }

            #endregion TrUnits

            #region SalePerson
            // The check is a query on FloatItems by FloatType SalesPerson and the given Name, run
            // against what is already stored.
            if (!context.FloatItems.Any(a => a.FloatType == FloatType.SalesPerson && a.Name == "سیستم"))
            {
                // The person and its float item are added as one graph, so the FloatItems row is
                // created by the same save. UId is one past the highest stored UId, or 1 when
                // there are no persons: with stored UIds 3, 7 and 5 the new value is 8. The query
                // runs twice when a row exists, and another writer adding a person between read
                // and save could end up with the same UId.
                context.FloatPersons.Add(new FloatPersons
                {
                    FloatItem = new FloatItems
                    {
                        Name = "سیستم"
                    },
                    UId = context.FloatPersons.OrderByDescending(a => a.UId).FirstOrDefault() == null ? 1 : context.FloatPersons.OrderByDescending(a => a.UId).FirstOrDefault().UId + 1
                });
                // Persists the person and its float item before the cashier chairs are seeded.
                context.SaveChanges();
            }
            #endregion SalePerson

            #region TrCashierChairs
            // Chairs are created only when the table is empty, so warehouses added after the first
            // seeding get no chairs from this method.
            if (!context.TrCashierChairs.Any())
            {
                // Count issues a query; with no warehouses the block adds nothing and saves
                // nothing, and the next call of SeedData will try again.
                if (context.TrWarehouses.Count() > 0)
                {
                    // Collects all chairs first so the context is not modified while the warehouse
                    // query below is still being read.
                    var col = new List<TrCashierChairs>();
                    // Enumerating the DbSet runs a query and reads every warehouse; only Id is
                    // used from each row.
                    foreach (var item in context.TrWarehouses)
                    {
                        // Creates ten chairs per warehouse, numbered 1 to 10 because the loop
                        // stops before 11. With three warehouses this produces 30 chairs, each Num
                        // reused once per warehouse.
                        for (int i = 1; i < 11; i++)
                        {
                            col.Add(new()
                            {
                                WarehouseId = item.Id,
                                Num = i
                            });
                        }
                    }

                    // Adds all chairs in one range and one save, so either every warehouse gets
                    // its ten chairs or, on an exception, none do.
                    context.Set<TrCashierChairs>().AddRange(col);
                    context.SaveChanges();
                }
            }
            #endregion TrCashierChairs

            #region Seed ostan shahr
            // Provinces and their cities are read from a spreadsheet only when no province exists;
            // an existing province table makes the file unnecessary.
            if (!context.MainProviences.Any())
            {
                // lst receives one province per distinct id and name pair; input holds one flat
                // record per city row read from the sheet.
                var lst = new List<MainProviences>();
                // The records are anonymous objects held as dynamic, so their member names are
                // checked only at run time by the query below.
                var input = new List<dynamic>();
                // The path is relative, so it resolves against the process working directory, not
                // the assembly location. The using block releases the package once every row has
                // been read into input.
                using (var package = new ExcelPackage(new FileInfo(Path.Combine("Assets", "Cities.xlsx"))))
                {
                    // Only the first worksheet of the workbook is read; any other sheets are
                    // ignored.
                    var worksheet = package.Workbook.Worksheets[0];
                    // isHeader and cellIndex together skip the first four cells, then cellIndex
                    // cycles 0 to 3 to tell which of the four columns the current cell belongs to.
                    var isHeader = true;
                    var cellIndex = 0;
                    // These locals carry values between cells of the same row: the province and
                    // city ids and names are collected cell by cell and used when the fourth cell
                    // arrives.
                    var ostanUId = 0;
                    var cityUId = 0;
                    var ostanName = (string)null;
                    var cityName = (string)null;
                    // Cells are visited one by one and counted, not looked up by column letter, so
                    // the code relies on each row having exactly four stored cells in order. A row
                    // with an empty cell that is not enumerated would shift every later value into
                    // the wrong field.
                    foreach (var cel in worksheet.Cells)
                    {
                        // The first four cells are treated as the header row and passed over
                        // without parsing.
                        if (isHeader && cellIndex < 4)
                        {
                            cellIndex++;
                            // After the fourth header cell the counter is reset and header mode
                            // ends, so the next cell is read as the first column of the first data
                            // row.
                            if (cellIndex == 4)
                            {
                                cellIndex = 0;
                                isHeader=false;
                            }
                            continue;
                        }

                        // The position inside the current row decides the field: 0 province id, 1
                        // province name, 2 city id, 3 city name.
                        switch (cellIndex)
                        {
                            case 0:
                                // int.Parse throws a FormatException on any text that is not an
                                // integer, which aborts the whole seed before anything from this
                                // sheet is saved.
                                ostanUId = int.Parse(cel.Text); break;
                            case 1:
                                ostanName = cel.Text; break;
                            case 2:
                                cityUId = int.Parse(cel.Text); break;
                            case 3:
                                // Only the fourth cell completes a record, so a row cut short
                                // before its city name adds nothing of its own and its earlier
                                // values are overwritten by the next row.
                                cityName = cel.Text;
                                // Each record copies the current values, so later changes to the
                                // locals do not affect records already added.
                                input.Add(new { ostanUId = ostanUId, ostanName = ostanName, cityUId = cityUId, cityName = cityName });
                                break;
                        }
                        cellIndex++;
                        // Wraps the counter back to 0 after the fourth cell so the next cell
                        // starts a new row.
                        if (cellIndex == 4) cellIndex = 0;
                    }
                }
                // Groups the city records by the pair of province id and name, producing one
                // province per distinct pair. If one id appears with two different names, two
                // provinces with the same UId come out of this grouping.
                lst.AddRange((from a in input
                              group a by new { a.ostanUId, a.ostanName } into g
                              select new MainProviences()
                              {
                                  // Sets UId from the sheet's own id, not a generated key, so
                                  // later lookups by UId follow the file's numbering.
                                  UId = g.Key.ostanUId,
                                  Name = g.Key.ostanName,
                              }));

                // Cities are matched to provinces by id alone, so in the case of two names for one
                // id, each of those provinces receives the full set of cities for that id.
                foreach (var provience in lst)
                {
                    // A fresh list of city entities is built for every province; adding the
                    // provinces then inserts these cities through the Cities navigation.
                    provience.Cities =
                        (from a in input
                         where a.ostanUId == provience.UId
                         select new MainCities()
                         {
                             // City UIds also come straight from the sheet.
                             UId = a.cityUId,
                             Name = a.cityName,
                         }).ToList();
                }
                // Adding the provinces brings their Cities along as part of the graph, so one save
                // inserts both tables.
                context.Set<MainProviences>().AddRange(lst);
                context.SaveChanges();
            }
            #endregion Seed ostan shahr

            #region SalRole
            // Role codes are read from a second spreadsheet only when the SalRoles table is empty.
            if (!context.SalRoles.Any())
            {
                var salRoles = new List<SalRoles>();
                // Same relative path rule as the cities file: the file is looked up under Assets
                // in the working directory.
                using (var p = new ExcelPackage(new FileInfo(Path.Combine("Assets", "CodeMashaghel.xlsx"))))
                {
                    var ws = p.Workbook.Worksheets[0];
                    // j holds the row number of the item currently being filled and i the row of
                    // the current cell; comparing them detects where one row ends and the next
                    // begins.
                    var j = 0;
                    var i = 0;
                    // Starts as null so that the first data row does not push an empty item into
                    // the list.
                    SalRoles item = null;
                    // The loop walks every stored cell in the sheet and builds one SalRoles per
                    // row that has cells.
                    foreach (var cel in ws.Cells)
                    {
                        // Start.Row is the row number of the cell, counting from 1.
                        i = cel.Start.Row;

                        // Rows 1 to 3 are skipped as heading rows, so data starts at row 4.
                        if (i <= 3) continue;

                        // Same row as the current item: the cell's column decides which field it
                        // fills.
                        if (j == i)
                        {
                            // Only the first character of the address is used as the column, so
                            // this reads correctly for single-letter columns. Cells in any column
                            // other than C or D are ignored.
                            switch (cel.Address.First())
                            {
                                case 'C':
                                    // Column C text becomes Code and column D text becomes Name; a
                                    // later cell in the same column and row would overwrite the
                                    // earlier value.
                                    item.Code = cel.Text;
                                    break;
                                case 'D':
                                    item.Name = cel.Text;
                                    break;
                            }
                        }
                        else
                        {
                            // A new row has begun: the finished item is stored and a fresh one is
                            // started. The cell that opens the row only starts the new item and
                            // its own text is not read, so Code and Name come from later cells of
                            // that row. For cells A4, C4, D4, A5, C5, D5, A4 starts item one, C4
                            // and D4 fill it, A5 stores it and starts item two, and the final
                            // check below stores item two.
                            j = i;
                            if (item != null)
                            {
                                salRoles.Add(item);
                            }
                            // Target-typed new creates an empty SalRoles; its fields stay at
                            // defaults until C or D cells of the same row are seen.
                            item = new ();
                        }
                    }
                    // The last row has no following row to trigger its storage, so it is added
                    // here after the loop; when the sheet has no rows past row 3, item is still
                    // null and nothing is added.
                    if (item != null)
                    {
                        salRoles.Add(item);
                    }
                }
                // All collected roles are inserted in one range and one save.
                context.Set<SalRoles>().AddRange(salRoles);
                context.SaveChanges();
            }
            #endregion SalRole
        }

        /// <summary>
        /// Splits a cell address into its column letter and row number, for example B12 into B and
        /// 12. Only the first character is treated as the column, so with a two-letter address such
        /// as AA3 the rest, A3, is given to int.Parse, which throws.
        /// </summary>
        private (string, int) GetRowCol(string address)
        {
            // First character of the address, returned as a string.
            var col = address.First().ToString();
            // Everything after the first character is parsed as the row; a non-numeric remainder
            // raises a FormatException.
            var row = int.Parse(address.Substring(1));
            return (col, row);
        }


        /// <summary>
        /// Turns one comma-separated cell into a list of dynamic records with a warehouse id, the
        /// given uid and an integer quantity. When the column has no mapped warehouse the list
        /// comes back empty. For uid 5, column C and text 3,,7 the result has two records,
        /// quantities 3 and 7, both with the id that GetWarehouseId returns for C, 18.
        /// </summary>
        private List<dynamic> GenerateDynamics(int uid,char col, string cell)
        {
            var dynamics = new List<dynamic>();
            // The column letter is mapped first so that unmapped columns return before any text is
            // parsed.
            var warehouseId = GetWarehouseId(col);
            // An empty list, not null, is returned for unmapped columns, so callers can always
            // enumerate the result.
            if (warehouseId is null) return dynamics;
            // Split keeps empty pieces, such as between two commas or after a trailing comma, and
            // those are dropped by the check below. A non-empty piece that is not an integer,
            // including one with spaces around digits that int.Parse cannot read, throws.
            cell.Split(',').ToList().ForEach(a =>
            {
                // IsNullOrEmpty covers the empty pieces produced by adjacent or trailing commas.
                if (!string.IsNullOrEmpty(a))
                    dynamics.Add(new { warehouseId = warehouseId, uid = uid, onTheHand = int.Parse(a) });
            });
            return dynamics;
        }

        /// <summary>
        /// Maps a column letter from C to K onto a fixed integer id and returns null for any other
        /// letter, including lower-case letters and A and B. The values are fixed in the code, so
        /// any change in the numbering behind them must be made here.
        /// </summary>
        private int? GetWarehouseId(char v)
        {
            switch (v)
            {
                case 'C': return 18;
                case 'D': return 14;
                case 'E': return 6;
                case 'F': return 3;
                case 'G': return 5;
                case 'H': return 4;
                case 'I': return 13;
                case 'J': return 16;
                case 'K': return 2;
                default: return null;
            }
        }
    }
}
