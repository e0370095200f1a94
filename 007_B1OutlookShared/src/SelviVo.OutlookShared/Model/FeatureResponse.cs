/*
 * Returns the data for one feature. Feature names the feature, and each constructor fills one
 * payload property, leaving the other three null.
 */
using Common.Interfaces.Model;
using System.Collections.Generic;

namespace Common.Model
{
    public class FeatureResponse 
    {
        public FeatureAsEnum Feature { get; set; }
        public MyPerformanceDataResponse PerformanceData { get; set; }
        public List<MyDataTodoItem> MyTodoItems { get; set; }
        public List<MyOpenObject> MyOpenObjects { get; set; }
        public List<AbsenceInformation> AbsenceInformations { get; set; }

        public FeatureResponse()
        {

        }

        /// <summary>
        /// The four overloads differ only in payload type. A bare null as the second argument
        /// matches all four and fails to compile, so the caller needs a typed null. Nothing here
        /// checks that Feature agrees with the payload given.
        /// </summary>
        public FeatureResponse(FeatureAsEnum feature, List<MyOpenObject> myOpenObjects)
        {
            Feature = feature;
            MyOpenObjects = myOpenObjects;
        }

        public FeatureResponse(FeatureAsEnum feature, List<AbsenceInformation> absenceInformations)
        {
            Feature = feature;
            AbsenceInformations = absenceInformations;
        }

        public FeatureResponse(FeatureAsEnum feature, List<MyDataTodoItem> myTodoItems)
        {
            Feature = feature;
            MyTodoItems = myTodoItems;
        }


        public FeatureResponse(FeatureAsEnum feature, MyPerformanceDataResponse performanceData)
        {
            Feature = feature;
            PerformanceData = performanceData;
        }
    }
}
