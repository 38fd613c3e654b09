/*
 * Test-record service that turns request objects into BaseServices calls. Add and update map
 * DtoEditTest or DtoEditTest2 into Test, and delete flags the row as deleted. Lookup wraps the
 * result in GetTestOutput. Paging builds a filter expression and a sort string, then queries the
 * repository directly.
 */
using System.Linq.Expressions;
using dralavel.Common.Helper;
using dralavel.Model;
using dralavel.Model.Entity;
using dralavel.Model.ViewModels;
using dralavel.Repository;
using dralavel.Services.Sys.Tests.Dtos;

namespace dralavel.Services.Sys.Tests
{
    /// <summary>
    /// Test
    /// </summary>
    public class TestServices : BaseServices<Test>, ITestServices
    {
        private readonly IBaseRepository<TasksQz> _taskRep;

        public TestServices(IBaseRepository<Test> baseRepository, IBaseRepository<TasksQz> taskRep) : base(baseRepository)
        {
            this._taskRep = taskRep;
        }

        #region 增删改查
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<bool> AddTest(AddOrUpdTestInput input)
        {
            return await this.AddOne<DtoEditTest, long>(input.Entity);
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<bool> UpdTest(AddOrUpdTestInput input)
        {
            // input.Entity must be set because it is passed straight to UpdOne. The result is
            // false when its Id matches no row.
            return await this.UpdOne<DtoEditTest, long>(input.Entity);
        }
        /// <summary>
        /// 更新2
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<bool> UpdTest2(DtoEditTest2 input)
        {
            return await this.UpdOne<DtoEditTest2, long>(input);
        }

        /// <summary>
        /// 假删除
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<bool> DelTest(KeyInputUpd<long> input)
        {
            // Test must derive from RootEntityTkey<long> to satisfy DelOneSoft; the mapped Test
            // gets IsDeleted set to true before the update.
            return await this.DelOneSoft<Test, long>(input);
        }

        /// <summary>
        /// 根据Id取某条信息
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<GetTestOutput> GetTest(KeyInput<long> input)
        {
            GetTestOutput ret = new GetTestOutput();
            // GetOneById returns a new DtoEditTest rather than null on a miss, so an unknown id
            // gives an Entity with default values.
            var entityData = await this.GetOneById<DtoEditTest, long>(input.Id);
            if (entityData != null)
            {
                ret.Entity = entityData;
            }
            return ret;
        }

        #endregion

        /// <summary>
        /// 获取分页数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<PageModel<DtoViewTest>> GetPageListTest(GetPageListTestInput input)
        {
            // Starts from a predicate that is always true and adds each Contains filter through
            // AndIf, with IsNotEmptyOrNull on the matching input text as its condition.
            Expression<Func<Test, bool>> where = LinqExpression.Create<Test>(x => true);
            where = where.AndIf(input.UnitCode.IsNotEmptyOrNull(), x => x.UnitCode.Contains(input.UnitCode))
                .AndIf(input.UnitName.IsNotEmptyOrNull(), x => x.UnitName.Contains(input.UnitName)
            );

            // Uses the typed Test predicate directly instead of GetPageList, and passes SortSql,
            // which is empty when the requested sort is rejected.
            PageModel<Test> ret = await _rep.QueryPageAsync(where, input.PageIndex, input.PageSize, input.SortSql);
            // Converts the page of Test entities into DtoViewTest rows.
            return ret.ConvertTo<DtoViewTest>();
        }
    }
}
