/*
 * Exercises record services taken from the service container. For the Test record it covers add,
 * full update, partial update, soft delete, single get, and filtered, sorted and paged listing.
 * For the task and operation log services it covers the generic add, get, list, update and soft
 * delete. Each test finds its records again by a unit code, job group or time of its own, because
 * the database is shared across tests and keeps rows. After a soft delete the services no longer
 * return a row, so the tests read it through DBServerProvider.DB to see that it is still stored
 * with its flag set and its values kept.
 */
using dralavel.Model.Entity;
using dralavel.Repository;
using dralavel.Services;
using dralavel.Services.Sys.OperateLogs;
using dralavel.Services.Sys.TasksQzs;
using dralavel.Services.Sys.TasksQzs.Dtos;
using dralavel.Services.Sys.Tests;
using dralavel.Services.Sys.Tests.Dtos;

namespace Tests
{
    public class RecordServiceTests
    {
        /// <summary>
        /// Casts to the concrete TestServices, which throws if the container registers another
        /// implementation for ITestServices.
        /// </summary>
        private static TestServices Tests => (TestServices)Services.Get<ITestServices>();

        /// <summary>
        /// Adds a record and gets its new id back by listing on the unit code. Single fails if
        /// another live record also matches, and the filter matches part of a code, as "PG-" shows
        /// below.
        /// </summary>
        private static async Task<long> AddTest(string unitCode, string unitName = "Unit", double flo1 = 1.5)
        {
            Assert.True(await Tests.AddTest(new AddOrUpdTestInput { Entity = new DtoEditTest { Txt1 = "t", Flo1 = flo1, UnitCode = unitCode, UnitName = unitName, Sort = 3 } }));
            return (await Tests.GetPageListTest(new GetPageListTestInput { UnitCode = unitCode })).Data.Single().Id;
        }

        [Fact]
        public async Task AddTest_StoresTheRecord()
        {
            long id = await AddTest("ADD-1", "Added");

            var row = (await Tests.GetPageListTest(new GetPageListTestInput { UnitCode = "ADD-1" })).Data.Single();
            Assert.Equal(("ADD-1", "Added", 3), (row.UnitCode, row.UnitName, row.Sort));
            Assert.True(id > 0);
        }

        [Fact]
        public async Task UpdTest_ChangesAllFields_UpdTest2_OnlyTxt1AndFlo1()
        {
            long id = await AddTest("UPD-1");

            Assert.True(await Tests.UpdTest(new AddOrUpdTestInput { Entity = new DtoEditTest { Id = id, Txt1 = "new", Flo1 = 2, UnitCode = "UPD-1", UnitName = "Renamed" } }));
            var entity = (await Tests.GetTest(new KeyInput<long> { Id = id })).Entity;
            Assert.Equal(("new", 2d, "Renamed"), (entity.Txt1, entity.Flo1, entity.UnitName));

            // UpdTest2 writes only Txt1 and Flo1; UnitCode and UnitName stay as UpdTest left them.
            Assert.True(await Tests.UpdTest2(new DtoEditTest2 { Id = id, Txt1 = "newer", Flo1 = 7.25 }));
            entity = (await Tests.GetTest(new KeyInput<long> { Id = id })).Entity;
            Assert.Equal(("newer", 7.25, "UPD-1", "Renamed"), (entity.Txt1, entity.Flo1, entity.UnitCode, entity.UnitName));

            // An id with no record gives false from both methods rather than an exception.
            Assert.False(await Tests.UpdTest(new AddOrUpdTestInput { Entity = new DtoEditTest { Id = 999_999, UnitCode = "none" } }));
            Assert.False(await Tests.UpdTest2(new DtoEditTest2 { Id = 999_999 }));
        }

        [Fact]
        public async Task DelTest_HidesTheRecordAndKeepsItsValues()
        {
            long id = await AddTest("DEL-1", "Kept", 4.5);

            // After the soft delete, the listing hides the row and GetTest gives an entity of
            // defaults, such as a null UnitCode.
            Assert.True(await Tests.DelTest(new KeyInputUpd<long> { Id = id }));

            Assert.Empty((await Tests.GetPageListTest(new GetPageListTestInput { UnitCode = "DEL-1" })).Data);
            Assert.Null((await Tests.GetTest(new KeyInput<long> { Id = id })).Entity.UnitCode);
            // Reads past the services to see that the stored row keeps IsDeleted true and all its
            // values.
            var stored = (await DBServerProvider.DB.Queryable<Test>().In(id).ToListAsync()).Single();
            Assert.Equal((true, "DEL-1", "Kept", 4.5, 3), (stored.IsDeleted, stored.UnitCode, stored.UnitName, stored.Flo1, stored.Sort));
            // A second delete of the hidden record gives false.
            Assert.False(await Tests.DelTest(new KeyInputUpd<long> { Id = id }));
        }

        [Fact]
        public async Task GetTest_GivesTheStoredFields_OrDefaultsForAnUnknownId()
        {
            long id = await AddTest("GET-1", "Got", 8);

            var entity = (await Tests.GetTest(new KeyInput<long> { Id = id })).Entity;
            Assert.Equal((id, "t", 8d, "GET-1", "Got"), (entity.Id, entity.Txt1, entity.Flo1, entity.UnitCode, entity.UnitName));

            var unknown = (await Tests.GetTest(new KeyInput<long> { Id = 999_999 })).Entity;
            // An unknown id yields an entity of defaults rather than null, and its Id is null.
            Assert.Equal((null, null, 0d), (unknown.Id, unknown.UnitCode, unknown.Flo1));
        }

        [Fact]
        public async Task GetPageListTest_FiltersSortsAndPages()
        {
            await AddTest("PG-A", "Pager first");
            await AddTest("PG-B", "Pager second");
            await AddTest("PG-C", "Pager third");

            Assert.Equal(new[] { "PG-B" }, (await Tests.GetPageListTest(new GetPageListTestInput { UnitCode = "PG-B" })).Data.Select(r => r.UnitCode));
            // The UnitName filter "third" matches "Pager third", so names also match on a part.
            Assert.Equal(new[] { "PG-C" }, (await Tests.GetPageListTest(new GetPageListTestInput { UnitCode = "PG-", UnitName = "third" })).Data.Select(r => r.UnitCode));

            var ascending = await Tests.GetPageListTest(new GetPageListTestInput { UnitCode = "PG-", SortField = "UnitCode", SortOrder = "ascending" });
            Assert.Equal(new[] { "PG-A", "PG-B", "PG-C" }, ascending.Data.Select(r => r.UnitCode));
            // Descending by UnitName: "Pager third" > "Pager second" > "Pager first", which gives
            // C, B, A.
            var descending = await Tests.GetPageListTest(new GetPageListTestInput { UnitCode = "PG-", SortField = "UnitName", SortOrder = "descending" });
            Assert.Equal(new[] { "PG-C", "PG-B", "PG-A" }, descending.Data.Select(r => r.UnitCode));

            // Page 2 of size 2 skips A and B and holds only C; 3 rows at size 2 give a PageCount
            // of 2.
            var page = await Tests.GetPageListTest(new GetPageListTestInput { UnitCode = "PG-", SortField = "UnitCode", SortOrder = "ascending", PageIndex = 2, PageSize = 2 });
            Assert.Equal((3, 2, "PG-C"), (page.DataCount, page.PageCount, page.Data.Single().UnitCode));

            // A sort field that is not a plain column name still yields all three rows.
            var rejectedSort = await Tests.GetPageListTest(new GetPageListTestInput { UnitCode = "PG-", SortField = "Id;x" });
            Assert.Equal(3, rejectedSort.DataCount);
        }

        [Fact]
        public async Task TasksQzServices_AddGetListUpdateAndSoftDelete()
        {
            var service = Services.Get<ITasksQzServices>();
            Assert.True(await service.AddOne(new TasksQz { Name = "job", JobGroup = "QZ-1", ClassName = "Jobs.Collect", TriggerType = 1, IntervalSecond = 60, IsStart = true }));
            var listed = (await service.GetPageList<TasksQz>(x => x.JobGroup == "QZ-1")).Data.Single();

            var view = await service.GetOneById<DtoViewTaskQz, long>(listed.Id);
            Assert.Equal(("job", "Jobs.Collect", 60, true), (view.Name, view.ClassName, view.IntervalSecond, view.IsStart));

            listed.IntervalSecond = 30;
            Assert.True(await service.UpdOne<TasksQz, long>(listed));
            Assert.Equal(30, (await service.GetOneById<DtoViewTaskQz, long>(listed.Id)).IntervalSecond);

            Assert.True(await service.DelOneSoft<TasksQz, long>(new KeyInputUpd<long> { Id = listed.Id }));
            Assert.Empty((await service.GetPageList<TasksQz>(x => x.JobGroup == "QZ-1")).Data);
            // The soft-deleted row keeps the interval of 30 from the update and its other stored
            // fields.
            var stored = (await DBServerProvider.DB.Queryable<TasksQz>().In(listed.Id).ToListAsync()).Single();
            Assert.Equal((30, 1, true), (stored.IntervalSecond, stored.TriggerType, stored.IsStart));
        }

        [Fact]
        public async Task OperateLogServices_AddGetListUpdateAndSoftDelete()
        {
            var service = Services.Get<IOperateLogServices>();
            // A fixed time identifies this log row, since no other field is set on it.
            var time = new DateTime(2026, 1, 2, 3, 4, 5);
            Assert.True(await service.AddOne(new OperateLog { UpdatedTime = time }));
            var listed = (await service.GetPageList<OperateLog>(x => x.UpdatedTime == time)).Data.Single();
            Assert.Equal(time, (await service.GetOneById<OperateLog, long>(listed.Id)).UpdatedTime);

            Assert.True(await service.UpdOne<OperateLog, long>(new OperateLog { Id = listed.Id, UpdatedTime = time.AddDays(1) }));
            Assert.Equal(time.AddDays(1), (await service.GetOneById<OperateLog, long>(listed.Id)).UpdatedTime);

            Assert.True(await service.DelOneSoft<OperateLog, long>(new KeyInputUpd<long> { Id = listed.Id }));
            // After the soft delete, GetOneById gives a default entity with Id 0 rather than null.
            Assert.Equal(0, (await service.GetOneById<OperateLog, long>(listed.Id)).Id);
            Assert.False(await service.DelOneSoft<OperateLog, long>(new KeyInputUpd<long> { Id = listed.Id }));
        }
    }
}
